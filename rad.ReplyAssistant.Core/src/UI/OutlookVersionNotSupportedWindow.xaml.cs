namespace rad.ReplyAssistant.Core.UI {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using global::Licensing;
    using rad.ReplyAssistant.Core.Localization;
    using rad.ReplyAssistant.Core.UI.Components;
    
    
    /// <summary>
    /// OutlookVersionNotSupportedWindow
    /// </summary>
    public partial class OutlookVersionNotSupportedWindow : WindowBase {

        private bool _isOutlookTooOld;
        private bool _isOutlookTooNew;

        public OutlookVersionNotSupportedWindow() {
            WindowManager.Current.OnWindowOpenened(StringTable.ReadString(82633));
            this.InitializeComponent();
        }

        /// <summary>
        /// IsOutlookToOld
        /// </summary>
        /// <value>
        /// True if IsOutlookToOld, else false.
        /// </value>
        public bool IsOutlookToOld {
            get {
                try {
                    return this._isOutlookTooOld;
                }
                catch (Exception ex) {
                    ExceptionReporter.ReportDisposeFailure(ex, this);
                    throw;
                }
            }
            set {
                try {
                    this._isOutlookTooOld = value;
                }
                catch (Exception ex) {
                    ExceptionReporter.ReportLoadException(ex, this, (object)value);
                    throw;
                }
            }
        }

        /// <summary>
        /// IsOutlookToNew
        /// </summary>
        /// <value>
        /// True if IsOutlookToNew, else false.
        /// </value>
        public bool IsOutlookToNew {
            get {
                try {
                    return this._isOutlookTooNew;
                }
                catch (Exception ex) {
                    ExceptionReporter.ReportDisposeFailure(ex, this);
                    throw;
                }
            }
            set {
                try {
                    this._isOutlookTooNew = value;
                }
                catch (Exception ex) {
                    ExceptionReporter.ReportLoadException(ex, this, (object)value);
                    throw;
                }
            }
        }

        /// <summary>
        /// OkayButton_OnClick
        /// </summary>
        private void OkayButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.DialogResult = new bool?(ConstantTable.GetInt(10348) != 0);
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
                WindowManager.Current.OnWindowClosed(StringTable.ReadString(82633));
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
            LocString locString = default, locString1 = default;
            try {
                if (this.IsOutlookToNew) {
                    locString = new LocString();
                    locString.Key = StringTable.ReadString(82698);
                    locString.DefaultValue = StringTable.ReadString(83044);
                    this.MessageText.Text = locString.ToString();
                    ((System.Windows.UIElement)this.UpdateButton).Visibility = (System.Windows.Visibility)(byte)ConstantTable.GetInt(10352);
                    return;
                }
                if (this.IsOutlookToOld) {
                    locString1 = new LocString();
                    locString1.Key = StringTable.ReadString(83328);
                    locString1.DefaultValue = StringTable.ReadString(84066);
                    this.MessageText.Text = locString1.ToString();
                    ((System.Windows.UIElement)this.UpdateButton).Visibility = (System.Windows.Visibility)(byte)ConstantTable.GetInt(10356);
                }
            }
            catch (Exception ex) {
                ExceptionReporter.ReportSubscriptionFailure(ex, this, sender, e, locString, locString1);
                throw;
            }
        }

        /// <summary>
        /// UpdateButton_OnClick
        /// </summary>
        private void UpdateButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            try {
                System.Diagnostics.Process.Start(Constants.Url_ReplyAssistant.ToString());
                this.DialogResult = new bool?(ConstantTable.GetInt(10360) != 0);
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }
    }
}
