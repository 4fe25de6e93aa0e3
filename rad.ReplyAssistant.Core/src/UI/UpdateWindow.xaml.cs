/*
 * Shows the result of an update check in a dialog that enters one of three visual states: error,
 * update available with change log, or no update. The caller must set UpdateCheckResult before the
 * window loads. Buttons either mark the offered version as ignored or open the update URL, then
 * close the dialog with a true result.
 */
namespace rad.ReplyAssistant.Core.UI
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;

    using rad.ReplyAssistant.Core.Localization;
    using rad.ReplyAssistant.Core.Tools.Updates;
    using rad.ReplyAssistant.Core.Tools;

    using Unity;

    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow
    {
        public UpdateWindow()
        {
            // BuildUp fills the [Dependency] property before InitializeComponent, so UpdateManager
            // is set before any handler can run.
            DependencyManager.Current.BuildUp(this);
            this.Language = XmlLanguage.GetLanguage(LocalizationManager.Current.CurrentCulture.IetfLanguageTag);
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the update check result.
        /// </summary>
        /// <value>The update check result.</value>
        public UpdateCheckResult UpdateCheckResult { get; set; }

        /// <summary>
        /// Gets or sets the update manager.
        /// </summary>
        /// <value>The update manager.</value>
        [Dependency]
        public UpdateManager UpdateManager { get; set; }

        #region Event Handling

        private void IgnoreUpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Records the offered public version with UpdateManager, then closes the dialog like
            // the other buttons.
            this.UpdateManager.IgnoreUpdate(this.UpdateCheckResult.AvailableUpdate.PublicVersion);
            this.DialogResult = true;
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Undoes the constructor's BuildUp when the window closes.
            DependencyManager.Current.Teardown(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A failed check takes priority, so the change log is never read in that case.
            if (this.UpdateCheckResult.CheckFailed)
            {
                VisualStateManager.GoToElementState(RootGrid, "updateerr", true);
                return;
            }
            if (this.UpdateCheckResult.IsUpdateAvailable)
            {
                var productChanges = this.UpdateCheckResult.AvailableUpdate.ProductChanges;
                // The change log falls back in order: an exact match on the current culture name
                // (for example de-DE), then the default culture, then the first entry. First
                // throws if the list is empty.
                var productChangeLog = productChanges.FirstOrDefault(d => d.LanguageCode == LocalizationManager.Current.CurrentCulture.Name);
                if (productChangeLog == null)
                {
                    productChangeLog = productChanges.FirstOrDefault(d => d.LanguageCode == Constants.DefaultCulture.Name);
                }
                if (productChangeLog == null)
                {
                    productChangeLog = productChanges.First();
                }
                ChangeLogPanel.DataContext = this.UpdateCheckResult;
                ChangeLogBrowser.NavigateToString(this.FormatContent(productChangeLog));
                VisualStateManager.GoToElementState(RootGrid, "update", true);
                return;
            }
            VisualStateManager.GoToElementState(RootGrid, "updateless", true);
        }

        private string FormatContent(ProductChangeLog changeLog)
        {
            // Wraps the change-log markup as given in small gray text inside body tags for the
            // embedded browser.
            return "<font size=-2 color=gray><html><body>" + changeLog.ChangeLog + "</body></html>";
        }

        private void OpenWebsiteButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the update URL with the system's default handler, then closes the dialog.
            Process.Start(Constants.Url_Update.ToString());
            this.DialogResult = true;
        }

        private void UpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Does the same as the website button: it only opens the update page and downloads
            // nothing here.
            Process.Start(Constants.Url_Update.ToString());
            this.DialogResult = true;
        }

        #endregion
    }
}
