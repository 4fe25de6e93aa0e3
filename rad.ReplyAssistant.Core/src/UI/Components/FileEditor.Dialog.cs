namespace rad.ReplyAssistant.Core.UI.Components
{
    using System.Windows;

    using Microsoft.Win32;

    public partial class FileEditor
    {
        /// <summary>
        /// Lets the user pick an existing file; the chosen path becomes FileName.
        /// </summary>
        private void ChooseFileButtonOnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.CheckFileExists = true;
            dialog.FileName = this.FileName;
            if (dialog.ShowDialog() == true)
            {
                this.FileName = dialog.FileName;
            }
        }
    }
}
