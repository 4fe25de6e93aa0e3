namespace rad.ReplyAssistant.Core.UI.Components
{
    using Microsoft.Win32;

    public partial class FileChooser
    {
        /// <summary>
        /// Shows the open or save dialog that FileChooseMode selects, with the dialog settings held
        /// in the dependency properties. A confirmed choice becomes FilePath and raises
        /// FileChoosen; a cancelled dialog changes nothing.
        /// </summary>
        private void ChooseFile()
        {
            FileDialog dialog;
            if (this.FileChooseMode == FileChooserMode.SaveFile)
            {
                dialog = new SaveFileDialog();
            }
            else
            {
                dialog = new OpenFileDialog();
            }

            dialog.CheckFileExists = this.CheckFileExists;
            dialog.CheckPathExists = this.CheckPathExists;
            dialog.ValidateNames = this.ValidateNames;
            dialog.DefaultExt = this.DefaultExtension;
            dialog.FileName = string.IsNullOrEmpty(this.FilePath) ? this.DefaultFileName : this.FilePath;
            if (!string.IsNullOrEmpty(this.Filter))
            {
                dialog.Filter = this.Filter;
            }

            if (dialog.ShowDialog() == true)
            {
                this.FilePath = dialog.FileName;
                this.OnFileChoosen();
            }
        }
    }
}
