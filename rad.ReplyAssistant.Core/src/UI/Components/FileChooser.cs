/*
 * A templated control that pairs a path text box with a browse button and stores its settings as
 * dependency properties. FilePath flows into the template's text box: both its change callback and
 * OnApplyTemplate call UpdateFilePathTextBox, which copies the value once the text box part has
 * been found. Clicking the browse button calls ChooseFile, but only when the template supplies
 * both parts. Subscribers can be told of a choice through the FileChoosen event, which
 * OnFileChoosen raises.
 */
namespace rad.ReplyAssistant.Core.UI.Components
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using Button = System.Windows.Controls.Button;
    using TextBox = System.Windows.Controls.TextBox;

    [TemplatePart(Name = "FilePathTextBox", Type = typeof(TextBox))]

    [TemplatePart(Name = "BrowseButton", Type = typeof(Button))]
    public partial class FileChooser : Control
    {
        public static DependencyProperty CheckFileExistsProperty;

        public static DependencyProperty CheckPathExistsProperty;

        public static DependencyProperty DefaultExtensionProperty;

        public static DependencyProperty FileChooseModeProperty;

        public static DependencyProperty FilterProperty;

        public static DependencyProperty FilePathProperty;

        public static DependencyProperty DefaultFileNameProperty;

        public static DependencyProperty ValidateNamesProperty;

        /// <summary>
        /// Every registration happens in the static constructor, which runs before any instance
        /// exists, so each property field is set before a FileChooser reads or writes it. The
        /// defaults are false for the three flags, null for the strings and OpenFile for the mode.
        /// </summary>
        static FileChooser()
        {
            CheckFileExistsProperty = DependencyProperty.Register(
                "CheckFileExists",
                typeof(bool),
                typeof(FileChooser),
                new PropertyMetadata(false));

            CheckPathExistsProperty = DependencyProperty.Register(
                "CheckPathExists",
                typeof(bool),
                typeof(FileChooser),
                new PropertyMetadata(false));

            DefaultExtensionProperty = DependencyProperty.Register(
                "DefaultExtension",
                typeof(string),
                typeof(FileChooser),
                new PropertyMetadata(null));

            FileChooseModeProperty = DependencyProperty.Register(
                "FileChooseMode",
                typeof(FileChooserMode),
                typeof(FileChooser),
                new PropertyMetadata(FileChooserMode.OpenFile));

            FilterProperty = DependencyProperty.Register(
                "Filter",
                typeof(string),
                typeof(FileChooser),
                new PropertyMetadata(null));

            // Only FilePath has a change callback; changing any other property has no immediate
            // effect on the template.
            FilePathProperty = DependencyProperty.Register(
                "FilePath",
                typeof(string),
                typeof(FileChooser),
                new PropertyMetadata(null, OnFilePathPropertyChanged));

            DefaultFileNameProperty = DependencyProperty.Register(
                "DefaultFileName",
                typeof(string),
                typeof(FileChooser),
                new PropertyMetadata(null));
            ValidateNamesProperty = DependencyProperty.Register(
                "ValidateNames",
                typeof(bool),
                typeof(FileChooser),
                new PropertyMetadata(false));
        }

        public string FilePath
        {
            get
            {
                return (string)this.GetValue(FilePathProperty);
            }

            set
            {
                this.SetValue(FilePathProperty, value);
            }
        }

        public string DefaultFileName
        {
            get
            {
                return (string)this.GetValue(DefaultFileNameProperty);
            }

            set
            {
                this.SetValue(DefaultFileNameProperty, value);
            }
        }

        public bool ValidateNames
        {
            get
            {
                return (bool)this.GetValue(ValidateNamesProperty);
            }

            set
            {
                this.SetValue(ValidateNamesProperty, value);
            }
        }

        /// <summary>
        /// This can run before OnApplyTemplate, for example when FilePath is set in XAML at
        /// creation. The text box is then still null, and OnApplyTemplate copies the value later.
        /// </summary>
        private static void OnFilePathPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var fileChooser = dependencyObject as FileChooser;
            if (fileChooser == null)
            {
                return;
            }

            fileChooser.UpdateFilePathTextBox();
        }

        private void UpdateFilePathTextBox()
        {
            // Covers the time before the template is applied, and templates that lack the text box
            // part.
            if (this.filePathTextBox == null)
            {
                return;
            }

            // The copy runs only from FilePath to the box, so text typed into the box does not
            // reach FilePath through this method.
            this.filePathTextBox.Text = this.FilePath;
        }

        public bool CheckFileExists
        {
            get
            {
                return (bool)this.GetValue(CheckFileExistsProperty);
            }

            set
            {
                this.SetValue(CheckFileExistsProperty, value);
            }
        }

        public bool CheckPathExists
        {
            get
            {
                return (bool)this.GetValue(CheckPathExistsProperty);
            }

            set
            {
                this.SetValue(CheckPathExistsProperty, value);
            }
        }

        public string DefaultExtension
        {
            get
            {
                return (string)this.GetValue(DefaultExtensionProperty);
            }

            set
            {
                this.SetValue(DefaultExtensionProperty, value);
            }
        }

        public FileChooserMode FileChooseMode
        {
            get
            {
                return (FileChooserMode)this.GetValue(FileChooseModeProperty);
            }

            set
            {
                this.SetValue(FileChooseModeProperty, value);
            }
        }

        public string Filter
        {
            get
            {
                return (string)this.GetValue(FilterProperty);
            }

            set
            {
                this.SetValue(FilterProperty, value);
            }
        }

        private Button browseButton;
        
        private TextBox filePathTextBox;

        /// <summary>
        /// Raised with EventArgs.Empty, so handlers receive only the sender and must read its
        /// properties for any details.
        /// </summary>
        public event EventHandler<EventArgs> FileChoosen;

        protected virtual void OnFileChoosen()
        {
            // Copying the delegate to a local before the null check keeps a handler that is
            // removed between the check and the call from causing a null reference.
            var handler = this.FileChoosen;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as casts give null instead of throwing when a part is absent or has another
            // type, and the checks below handle that case.
            browseButton = this.GetTemplateChild("BrowseButton") as Button;
            filePathTextBox = this.GetTemplateChild("FilePathTextBox") as TextBox;
            // Puts into the text box any FilePath that was set before the template existed.
            this.UpdateFilePathTextBox();
            // Both parts are needed to wire the button. If only the button is missing, the text
            // box field is still set and UpdateFilePathTextBox keeps filling it.
            if (browseButton == null || filePathTextBox == null)
            {
                return;
            }

            browseButton.Click += BrowseButtonOnClick;
        }

        /// <summary>
        /// Forwards each click of the template's browse button to ChooseFile.
        /// </summary>
        private void BrowseButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            this.ChooseFile();
        }
    }
}
