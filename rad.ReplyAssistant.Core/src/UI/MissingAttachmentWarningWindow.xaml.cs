namespace rad.ReplyAssistant.Core.UI
{
    #region Using Directives

    using Unity;
    using rad.ReplyAssistant.Core.Tools;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// Represents the missing attachment warning window.
    /// </summary>
    public partial class MissingAttachmentWarningWindow
    {
        #region Fields

        private static readonly Logging.Logger Logger = Logging.LogManager.GetLogger(typeof(MissingAttachmentWarningWindow));

        private ISettingsService _settingsService;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingAttachmentWarningWindow" /> class.
        /// </summary>
        public MissingAttachmentWarningWindow()
        {
            Logger.Trace( "Entry");

            this.InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Unity sets this only when the window is built through the container. A window created
        /// with new keeps this null, and OnLoaded and both checkbox handlers would then throw.
        /// </summary>
        [Dependency]
        public ISettingsService SettingsService
        {
            get
            {
                return _settingsService;
            }
            set
            {
                _settingsService = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handles the OnClick event of the CancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Handles the OnClick event of the OkayButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        
        /// <summary>
        /// Handles the Closed event of the MissingAttachmentWarningWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnClosed(object sender, EventArgs e)
        {
            Logger.Trace( "Entry");
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the MissingAttachmentWarningWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled stops the key before the focused button sees it, so Enter means OK even when
            // Cancel has focus. Setting DialogResult closes the window and is only valid when it
            // was opened with ShowDialog.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                this.DialogResult = true;
            }

            if (e.Key != Key.Escape)
            {
                return;
            }

            e.Handled = true;
            this.DialogResult = false;
        }

        /// <summary>
        /// The setting is written on every toggle, not on OK, so Cancel does not undo a change made
        /// here.
        /// </summary>
        private void ShowMissingAttachmentWarningCheckBox_OnChecked( object sender, RoutedEventArgs e)
        {
            this.SettingsService.SetSettingValue( Constants.Settings.ShowMissingAttachmentWarning, true);
        }

        private void ShowMissingAttachmentWarningCheckBox_OnUnchecked( object sender, RoutedEventArgs e)
        {
            this.SettingsService.SetSettingValue( Constants.Settings.ShowMissingAttachmentWarning, false);
        }
        
        private void OnLoaded( object sender, RoutedEventArgs e)
        {
            // When the stored value is true, this assignment raises Checked and writes the same
            // value back. False raises nothing, because the box starts unchecked.
            this.ShowMissingAttachmentWarningCheckBox.IsChecked = this.SettingsService.GetSettingValue<bool>( Constants.Settings.ShowMissingAttachmentWarning);
        }

        #endregion
    }
}
