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
    public class ProfessionalFeatureWindow : WindowBase, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.Grid LayoutGrid;
        
        internal System.Windows.Controls.TextBlock MessageText;
        
        internal Telerik.Windows.Controls.RadButton UpgradeButton;
        
        internal Telerik.Windows.Controls.RadButton OkayButton;
        
        private bool _contentLoaded;

        public ProfessionalFeatureWindow() {
            JuniperCache.Read(InstanceHolder044.Current2(), StringTable.ReadString(84802));
            ProfessionalFeatureInitializer.Initialize(this);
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
                StaticHolder002.Write(InstanceHolder044.Current2(), StringTable.ReadString(84802));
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
                instance = InstanceHolder116.Create();
                if (!StringChecks.ToBool(message)) {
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

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            Uri resourceLocater = default;
            try {
                if (this._contentLoaded) {
                    return;
                }
                this._contentLoaded = ConstantTable.GetInt(10388) != 0;
                resourceLocater = new System.Uri(StringTable.ReadString(84853), (System.UriKind)ConstantTable.GetInt(10392));
                System.Windows.Application.LoadComponent(this, resourceLocater);
            }
            catch (Exception ex) {
                ExceptionReporter.ReportLoadException(ex, this, resourceLocater);
                throw;
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventHandler(System.Type delegateType, string handler) {
            try {
                return System.Delegate.CreateDelegate(delegateType, this, handler);
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, delegateType, handler);
                throw;
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            try {
                switch (connectionId - ConstantTable.GetInt(10396)) {
                    case 0:
                        this.LayoutGrid = ((System.Windows.Controls.Grid)(target));
                        return;
                    case 1:
                        this.MessageText = ((System.Windows.Controls.TextBlock)(target));
                        return;
                    case 2:
                        this.UpgradeButton = ((Telerik.Windows.Controls.RadButton)(target));
                        ((System.Windows.Controls.Primitives.ButtonBase)(this.UpgradeButton)).Click += new System.Windows.RoutedEventHandler(this.UpgradeButton_OnClick);
                        return;
                    case 3:
                        this.OkayButton = ((Telerik.Windows.Controls.RadButton)(target));
                        ((System.Windows.Controls.Primitives.ButtonBase)(this.OkayButton)).Click += new System.Windows.RoutedEventHandler(this.OkayButton_OnClick);
                        return;
                    default:
                        this._contentLoaded = ConstantTable.GetInt(10400) != 0;
                        return;
                }
            }
            catch (Exception ex) {
                ExceptionReporter.ReportEventException(ex, this, (object)connectionId, target);
                throw;
            }
        }
    }
}
