namespace rad.ReplyAssistant.Core.UI {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using global::Licensing;
    using rad.ReplyAssistant.Core.UI.Components;
    
    
    /// <summary>
    /// ProfessionalFeatureWindow
    /// </summary>
    public partial class ProfessionalFeatureWindow : WindowBase {

        public ProfessionalFeatureWindow() {
            WindowManager.Current.OnWindowOpenened(StringTable.ReadString(84802));
            this.InitializeComponent();
        }

        /// <summary>
        /// OkayButton_OnClick
        /// </summary>
        private void OkayButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.DialogResult = new bool?(ConstantTable.GetInt(10380) != 0);
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// OnClosed
        /// </summary>
        private void OnClosed(object sender, System.EventArgs e) {
            try {
                WindowManager.Current.OnWindowClosed(StringTable.ReadString(84802));
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// OnLoaded
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            try {
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Open
        /// </summary>
        public static void Open(string message = null) {
            ProfessionalFeatureWindow instance = default;
            try {
                instance = new ProfessionalFeatureWindow();
                if (!string.IsNullOrEmpty(message)) {
                    instance.MessageText.Text = message;
                }
                instance.ShowDialog();
            }
            catch (Exception ex) {
                ExceptionReporter.ReportLoadException(ex, message, instance);
                throw;
            }
        }

        /// <summary>
        /// UpgradeButton_OnClick
        /// </summary>
        private void UpgradeButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                System.Diagnostics.Process.Start(Constants.Url_Upgrade.ToString());
                this.DialogResult = new bool?(ConstantTable.GetInt(10384) != 0);
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }
    }
}
