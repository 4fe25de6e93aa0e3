/*
 * Dialog for adding or editing an email template variant, exposing the chosen language and
 * greeting form as plain properties that the XAML binds through the window's own DataContext. The
 * caller sets IsNewVariant to choose the Add or Edit caption shown on load. OK and Enter close the
 * dialog with a true result, and Cancel and Escape with false.
 */
namespace rad.ReplyAssistant.Core.UI.Templating
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Components;
    using Localization;
    using rad.ReplyAssistant.Core.Model;

    /// <summary>
    ///     Interaction logic for EditEmailTemplateVariantWindow.xaml
    /// </summary>
    public partial class EditEmailTemplateVariantWindow : WindowBase
    {
        #region Fields

        private static readonly Logging.Logger Logger = Logging.LogManager.GetLogger(typeof(EditEmailTemplateVariantWindow));

        private bool _isNewVariant;

        private string _selectedLanguage;

        private GreetingForm? _selectedGreetingForm;

        #endregion Fields

        #region Constructors

        public EditEmailTemplateVariantWindow()
        {
            Logger.Trace();

            this.InitializeComponent();
            // Bindings resolve against this window, so SelectedLanguage and SelectedGreetingForm
            // are read and written through these properties, which raise no change notification of
            // their own.
            this.DataContext = this;
        }

        #endregion Constructors

        #region Properties

        public bool IsNewVariant
        {
            get { return _isNewVariant; }
            set { _isNewVariant = value; }
        }

        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; }
        }

        /// <summary>
        /// Nullable, so a dialog can open and close without any greeting form chosen.
        /// </summary>
        public GreetingForm? SelectedGreetingForm
        {
            get { return _selectedGreetingForm; }
            set { _selectedGreetingForm = value; }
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

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // IsNewVariant is false by default, so a caller that never sets it gets the Edit
            // caption.
            if (IsNewVariant)
            {
                LocString locString = Strings.UI_CaptionAddEmailTemplateVariant;

                Logger.Info(locString);
                Title = locString.Value;
            }
            else
            {
                LocString locString = Strings.UI_CaptionEditEmailTemplateVariant;

                Logger.Info(locString);
                Title = locString.Value;
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            Logger.Trace();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the folder dialog, Enter here accepts without looking at any input, and
            // marking it handled keeps it from reaching the focused control.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                DialogResult = true;
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                DialogResult = false;
            }
        }

        #endregion Methods
    }
}
