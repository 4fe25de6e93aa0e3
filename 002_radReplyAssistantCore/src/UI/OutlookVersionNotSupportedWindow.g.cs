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
    public class OutlookVersionNotSupportedWindow : WindowBase, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.Grid LayoutGrid;
        
        internal System.Windows.Controls.TextBlock MessageText;
        
        internal Telerik.Windows.Controls.RadButton UpdateButton;
        
        internal Telerik.Windows.Controls.RadButton OkayButton;
        
        private bool _contentLoaded;
        private bool _isOutlookTooOld;
        private bool _isOutlookTooNew;

        public OutlookVersionNotSupportedWindow() {
            JuniperCache.Read(InstanceHolder044.Current2(), StringTable.ReadString(82633));
            SlotHolder109.Initialize(this);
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
                StaticHolder002.Write(InstanceHolder044.Current2(), StringTable.ReadString(82633));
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
                if (OutlookNewChecker.Check(this)) {
                    System.Windows.Controls.TextBlock textBlock = this.MessageText;
                    locString = StaticHolder019.Create();
                    SlotHolder013.Assign(locString, StringTable.ReadString(82698));
                    InstanceHolder12.Assign(locString, StringTable.ReadString(83044));
                    textBlock.Text = EventRelay.Resolve(locString);
                    ((System.Windows.UIElement)this.UpdateButton).Visibility = (System.Windows.Visibility)(byte)ConstantTable.GetInt(10352);
                    return;
                }
                if (OutlookOldChecker.Check(this)) {
                    System.Windows.Controls.TextBlock textBlock = this.MessageText;
                    locString1 = StaticHolder019.Create();
                    SlotHolder013.Assign(locString1, StringTable.ReadString(83328));
                    InstanceHolder12.Assign(locString1, StringTable.ReadString(84066));
                    textBlock.Text = EventRelay.Resolve(locString1);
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
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(Constants.Url_ReplyAssistant.ToString());
                this.DialogResult = new bool?(ConstantTable.GetInt(10360) != 0);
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
                this._contentLoaded = ConstantTable.GetInt(10364) != 0;
                resourceLocater = new System.Uri(StringTable.ReadString(84650), (System.UriKind)ConstantTable.GetInt(10368));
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
                switch (connectionId - ConstantTable.GetInt(10372)) {
                    case 0:
                        this.LayoutGrid = ((System.Windows.Controls.Grid)(target));
                        return;
                    case 1:
                        this.MessageText = ((System.Windows.Controls.TextBlock)(target));
                        return;
                    case 2:
                        this.UpdateButton = ((Telerik.Windows.Controls.RadButton)(target));
                        ((System.Windows.Controls.Primitives.ButtonBase)(this.UpdateButton)).Click += new System.Windows.RoutedEventHandler(this.UpdateButton_OnClick);
                        return;
                    case 3:
                        this.OkayButton = ((Telerik.Windows.Controls.RadButton)(target));
                        ((System.Windows.Controls.Primitives.ButtonBase)(this.OkayButton)).Click += new System.Windows.RoutedEventHandler(this.OkayButton_OnClick);
                        return;
                    default:
                        this._contentLoaded = ConstantTable.GetInt(10376) != 0;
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
