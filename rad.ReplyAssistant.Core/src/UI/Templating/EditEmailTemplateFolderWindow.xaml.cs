/*
 * Dialog for adding or editing an email template folder: the caller fills the Folder* properties,
 * shows the window and reads them back after it closes with a result. On load it picks the add or
 * edit caption depending on whether FolderId is set, preselects the parent folder in the combo box
 * and puts focus in the title box. The OK button and the Enter key both accept only while the
 * title holds non-whitespace text, while Cancel and Escape always close with a false result.
 */
namespace rad.ReplyAssistant.Core.UI.Templating
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Components;
    using Localization;

    /// <summary>
    ///     Interaction logic for EditEmailTemplateFolderWindow.xaml
    /// </summary>
    public partial class EditEmailTemplateFolderWindow : WindowBase
    {
        #region Fields

        private static readonly Logging.Logger Logger = Logging.LogManager.GetLogger(typeof(EditEmailTemplateFolderWindow));

        private string _folderIcon;

        private long? _folderId;

        private long? _folderParentFolderId;

        private string _folderTitle;

        #endregion Fields

        #region Constructors

        public EditEmailTemplateFolderWindow()
        {
            Logger.Trace();

            this.InitializeComponent();
            // Binding the window to itself lets the XAML read and write the Folder* properties
            // directly; these properties raise no change notification of their own.
            this.DataContext = this;
        }

        #endregion Constructors

        #region Properties

        public string FolderIcon
        {
            get { return _folderIcon; }
            set { _folderIcon = value; }
        }

        public long? FolderId
        {
            get { return _folderId; }
            set { _folderId = value; }
        }

        public long? FolderParentFolderId
        {
            get { return _folderParentFolderId; }
            set { _folderParentFolderId = value; }
        }

        public string FolderTitle
        {
            get { return _folderTitle; }
            set { _folderTitle = value; }
        }

        #endregion Properties

        #region Methods

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            Logger.Trace();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FolderIconSelector.PrepareIconsAsync();

            // A null FolderId marks a new folder and selects the Add caption; any value, including
            // 0, selects the Edit caption.
            if (FolderId == null)
            {
                LocString locString = Strings.UI_CaptionAddEmailTemplateFolder;

                Logger.Info(locString);
                Title = locString.Value;
            }
            else
            {
                LocString locString = Strings.UI_CaptionEditEmailTemplateFolder;

                Logger.Info(locString);
                Title = locString.Value;
            }

            // With no parent id the combo box keeps whatever selection it starts with.
            if (FolderParentFolderId != null)
            {
                ParentFolderComboBox.SelectedTemplateFolderId = FolderParentFolderId.Value;
            }

            // Runs once on load so the OK button already reflects a title filled in before the
            // dialog opened, without waiting for a text change.
            UpdateOkayButton();
            TitleTextBox.Focus();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter with a blank title is left unhandled, so the dialog stays open and the key
            // reaches the focused control.
            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrWhiteSpace(TitleTextBox.Text))
                {
                    e.Handled = true;
                    DialogResult = true;
                }
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                DialogResult = false;
            }
        }

        private void TitleTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOkayButton();
        }

        private void UpdateOkayButton()
        {
            // A title of only spaces, such as "  ", counts as blank and disables the button.
            OkayButton.IsEnabled = string.IsNullOrWhiteSpace(TitleTextBox.Text) == false;
        }

        #endregion Methods
    }
}
