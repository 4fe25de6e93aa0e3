/*
 * Coordinates the Outlook add-in's startup, UI state and shutdown through one process-wide object
 * reached via Current. The host first sets the ribbon, command bar, form and Outlook properties.
 * It then calls PreInitialize, which opens the database, registers services in the Unity
 * container, injects this object and wires the click handlers. Initialize follows: it starts WPF,
 * checks the Outlook version and resources, and sets one enabled flag that the listed controls and
 * most command handlers follow. Explorer activation, selection and close calls keep a list of
 * ItemEvents keyed by window handle. The search handlers build Outlook search queries from the
 * selected mail and release the COM objects they fetch.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using Licensing;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.Tools.Updates;
using rad.ReplyAssistant.Core.UI;
using rad.ReplyAssistant.Core.UI.InlineResponse;
using rad.ReplyAssistant.Core.UI.Inspector;
using rad.ReplyAssistant.Core.UI.Settings;
using rad.ReplyAssistant.Core.UI.Templating;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AddinExpress.MSO;
using AddinExpress.OL;
using Unity;
using Unity.Lifetime;
using Unity.Injection;
using Microsoft.Office.Interop.Outlook;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Animation;
using LocalizationManager = rad.ReplyAssistant.Core.Localization.LocalizationManager;

namespace rad.ReplyAssistant.Core {
    public class ApplicationManager {
        #region Fields

        /// <summary>
        /// Created only inside Current, together with the instance. It stays null for an
        /// ApplicationManager made directly with the public constructor, so code that logs relies
        /// on Current having been read first.
        /// </summary>
        private static Logging.Logger _logger;
        /// <summary>
        /// Marked volatile so that the unlocked first check in Current, running on another thread,
        /// sees a fully published instance.
        /// </summary>
        private static volatile ApplicationManager _instance;
        /// <summary>
        /// Set after the first InitializeLogging call even when the level is Off. Later calls
        /// therefore return at once and never read the setting again.
        /// </summary>
        private static bool _loggingInitialized;
        /// <summary>
        /// Kept so that repeated InitializeAddIns runs assign the same delegate instance to the
        /// global ServicePointManager callback instead of creating a new one each time.
        /// </summary>
        private static RemoteCertificateValidationCallback _certificateValidationCallback;

        /// <summary>
        /// Holds one ItemEvents per Outlook explorer window, told apart by ExplorerHandle.
        /// OnExplorerActivated adds entries, OnExplorerClosed removes them,
        /// OnExplorerSelectionChange looks them up and Shutdown disconnects them all.
        /// </summary>
        private readonly List<ItemEvents> _itemEvents;

        // Held as object so that the class also loads where WPF is missing (Mono); the property
        // _wpfApplication below gives it as the WPF Application.
        private object _wpfApplicationInstance;
        /// <summary>
        /// Created and connected in PreInitialize, then registered in the container. It is also the
        /// source of every IDatabaseContext the container hands out, and Shutdown disposes it.
        /// </summary>
        private DatabaseManager _databaseManager;

        private readonly MailInspectorRibbonControls _mailInspectorRibbonControls;

        /// <summary>
        /// The single on/off switch, read through IsActive. It is false until Initialize finds
        /// valid resources. While it is false, the search, settings, template menu and shortcut
        /// handlers return early.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// Written twice: PreInitialize stores the calling thread's dispatcher, and
        /// EnsureWPFInitialized stores the WPF Application's dispatcher when it creates one.
        /// </summary>
        private Dispatcher _uiDispatcher;

        private CultureInfo _culture;

        #endregion //Fields

        #region Constructor

        /// <summary>
        /// Both cultures start as en-US. The control properties stay null until the host assigns
        /// them, and SetEnabledCheckboxes needs nearly all of them set.
        /// </summary>
        public ApplicationManager() {
            CurrentCulture = new CultureInfo("en-US");
            FallbackCulture = new CultureInfo("en-US");
            _itemEvents = new List<ItemEvents>();
            _mailInspectorRibbonControls = new MailInspectorRibbonControls();
        }
        #endregion //Constructor

        /// <summary>
        /// Guards only the creation of the singleton in Current.
        /// </summary>
        private static readonly object _syncRootApplicationManager = new object();
        
        #region Properties

        /// <summary>
        /// Casts on every read, so storing anything other than a WPF Application in the backing
        /// field would throw InvalidCastException here.
        /// </summary>
        private System.Windows.Application _wpfApplication {
            get { return (System.Windows.Application)_wpfApplicationInstance; }
            set { _wpfApplicationInstance = value; }
        }

        public MailInspectorRibbonControls MailInspectorRibbonControls {
            get { return _mailInspectorRibbonControls; }
        }

        /// <summary>
        /// Uses double-checked locking. The outer null test skips the lock once the instance
        /// exists. The inner test stops a thread that waited on the lock from creating a second
        /// instance. Monitor.Enter with lockTaken lets the finally block release the lock only if
        /// it was actually acquired.
        /// </summary>
        public static ApplicationManager Current {
            get {
                if (_instance == null) {
                    bool lockTaken = false;
                    try {
                        Monitor.Enter(_syncRootApplicationManager, ref lockTaken);
                        if (_instance == null) {
                            _instance = new ApplicationManager();
                            // The logger is made at the same moment as the instance, under the
                            // same lock.
                            _logger =
                                Logging.LogManager.GetLogger(
                                    "ApplicationManager");
                        }
                    }
                    finally {
                        if (lockTaken) {
                            Monitor.Exit(_syncRootApplicationManager);
                        }
                    }
                }
                return _instance;
            }
        }

        public CultureInfo CurrentCulture {
            get { return _culture; }
            set { _culture = value; }
        }

        [Dependency]
        public EmailAnalyzer EmailAnalyzer { get; set; }

        [Dependency]
        public EmailInlineResponseManager EmailInlineResponseManager { get; set; }

        [Dependency]
        public EmailService EmailService { get; set; }

        public ADXRibbonMenu ExplorerNewMailFromTemplateRibbonMenu { get; set; }

        public ADXRibbonMenu ExplorerReplWithTemplateRibbonMenu { get; set; }

        public ADXRibbonButton ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton { get; set; }

        public ADXRibbonButton ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton { get; set; }

        public ADXRibbonButton ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton { get; set; }

        public ADXRibbonButton ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton { get; set; }

        public ADXRibbonButton ExplorerSearchEmailsOfSameConversationRibbonButton { get; set; }

        public ADXRibbonMenu ExplorerSearchRibbonMenu { get; set; }

        public ADXRibbonButton ExplorerSettingsRibbonButton { get; set; }

        public ADXCommandBarButton ExplorerSettingsCommandBarButton { get; set; }

        public ADXCommandBarButton ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton { get; set; }

        public ADXCommandBarButton ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton { get; set; }

        public ADXCommandBarButton ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton { get; set; }

        public ADXCommandBarButton ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton { get; set; }

        public ADXCommandBarPopup ExplorerSearchCommandBarPopup { get; set; }

        public CultureInfo FallbackCulture { get; set; }

        public System.Windows.Forms.ImageList ImageList256 { get; set; }

        public ADXRibbonMenu InlineComposeRibbonInsertTemplateRibbonMenu { get; set; }

        public ADXRibbonButton InlineComposeRibbonNoteRibbonButton { get; set; }

        public ADXRibbonMenu InlineComposeRibbonGreetingRibbonMenu { get; set; }

        public ADXKeyboardShortcut InsertTemplateKeyboardShortcut { get; set; }

        public ADXCommandBarPopup ExplorerReplyWithTemplateCommandBarPopup { get; set; }

        public ADXCommandBarPopup ExplorerNewMailFromTemplateCommandBarPopup { get; set; }
        
        /// <summary>
        /// SetEnabledCheckboxes copies this value onto the controls, and the command handlers test
        /// it before doing anything.
        /// </summary>
        internal bool IsActive {
            get { return _isEnabled; }
        }

        /// <summary>
        /// Set in InitializeAddIns before the active explorer is handled, so that the first
        /// OnExplorerSelectionChange call does not return early.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Set by the host. It decides whether the command bar controls or the ribbon controls are
        /// prepared when the selection changes.
        /// </summary>
        public ExplorerUserInterfaceType ExplorerUserInterfaceType { get; set; }

        public ADXOlFormsCollectionItem MailInspectorFormsCollectionItem { get; set; }

        public Microsoft.Office.Interop.Outlook.Application OutlookApplication { get; set; }

        [Dependency]
        public RibbonService RibbonService { get; set; }

        [Dependency]
        public CommandBarService CommandBarService { get; set; }

        [Dependency]
        public ISettingsService SettingsService { get; set; }

        [Dependency]
        public UpdateManager UpdateManager { get; set; }

        #endregion //Properties

        #region Events

        /// <summary>
        /// Subscribers receive the shortcut's name in KeyboardShortcutEventArgs.
        /// </summary>
        public event EventHandler<KeyboardShortcutEventArgs> KeyboardShortcutPressed;

        #endregion //Events

        #region Methods

        /// <summary>
        /// Reads LogLevel from the app settings and defaults to Warn when the value is missing or
        /// blank. Unless the level is Off, it builds a fresh NLog configuration that replaces any
        /// existing one. The file rule takes messages at the chosen level and above; the cache rule
        /// takes everything from Trace up, whatever the setting.
        /// </summary>
        public static void InitializeLogging() {
            if (_loggingInitialized) {
                return;
            }

            var strLogLevel = ConfigurationManager.AppSettings["LogLevel"];
            LogLevel logLevel = LogLevel.Warn;
            if (!String.IsNullOrWhiteSpace(strLogLevel)) {
                logLevel = LogLevel.FromString(strLogLevel);
            }

            if (logLevel != LogLevel.Off) {
                // Keeps NLog's own internal errors from being thrown into the add-in's code.
                NLog.LogManager.ThrowExceptions = false;

                LoggingConfiguration config = new LoggingConfiguration();

                FileTarget fileTarget = new FileTarget();
                fileTarget.Layout = "${longdate}${level:upperCase=true}${logger}${message}${exception}";
                // The file lives in the user's roaming application data folder, under
                // ReplyAssistant.
                fileTarget.FileName = "${specialfolder:folder=ApplicationData}/ReplyAssistant/replyassistant-log.txt";
                // Archives the file once it passes 512*1024 = 524288 bytes, with Rolling numbering
                // of the archive files.
                fileTarget.ArchiveAboveSize = 512*1024;
                fileTarget.ArchiveNumbering = ArchiveNumberingMode.Rolling;
                // Writes go through an async wrapper so logging calls don't wait on file I/O.
                // Queued batches are written with a 10 ms pause between them.
                var asyncFileWrapper = new AsyncTargetWrapper(fileTarget);
                asyncFileWrapper.TimeToSleepBetweenBatches = 10;

                config.LoggingRules.Add(new LoggingRule("*", logLevel, asyncFileWrapper));
                config.AddTarget("FileTarget", asyncFileWrapper);

                CacheLogTarget targetTraceForm = new CacheLogTarget();
                targetTraceForm.Layout = "${longdate}${level:upperCase=true}${logger}${message}${exception}";
                targetTraceForm.MaxmimumMessagesToCache = 10;

                // Trace is the lowest level, so this rule passes every message to the cache target
                // even when the file records only Warn and above.
                config.LoggingRules.Add(new LoggingRule("*", LogLevel.Trace, targetTraceForm));
                config.AddTarget("TargetCacheForm", targetTraceForm);

                NLog.LogManager.Configuration = config;

                DebugLogWindow.StartLogging(true);
            }

            _loggingInitialized = true;
        }

        /// <summary>
        /// Serves as the process-wide TLS check. It returns true only when the SSL policy reported
        /// no errors, so a name mismatch or an unavailable or untrusted chain rejects the
        /// connection.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate,
                                                      X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Accepts only host major versions 12 through 16. For example, 11 shows the too-old notice
        /// and 17 the too-new notice, each as a modal dialog, and both cases return false.
        /// </summary>
        private static bool ShouldContinueInitializationAfterOutlookVersionCheck() {
            int outlookVersion = ADXAddinModule.CurrentInstance.HostMajorVersion;
            if (outlookVersion < 12) {
                var window = new OutlookVersionNotSupportedWindow();
                window.IsOutlookToOld = true;
                window.ShowDialog();
                return false;
            }
            else if (outlookVersion > 16) {
                var window = new OutlookVersionNotSupportedWindow();
                window.IsOutlookToNew = true;
                window.ShowDialog();
                return false;
            }
            return true;
        }

        public void Initialize() {
            // The WPF application with the shared resources comes first: the notices below and
            // every later window need it, and OnOutlookExit shuts it down.
            EnsureWPFInitialized();
            // When the version is refused, the add-in stays disabled. No localization, license or
            // explorer setup runs, and IsInitialized stays false.
            if (!ShouldContinueInitializationAfterOutlookVersionCheck()) {
                _isEnabled = false;
                SetEnabledCheckboxes();
                return;
            }

            // Disabled before the license check so that no control can be used while the resources
            // are read.
            _isEnabled = false;

            SetEnabledCheckboxes();

            LocalizationManager.Manager = new ReplyAssistantLocalization();
            LicenseManager2.InitializeLicenseRequest();
            // Two cases show the notice: invalid resources, or valid resources older than
            // VersionInfo.OldestCompatibleNativeResourceVersion. The || short-circuits, so
            // ResourcesVersion is read only when the resources are valid.
            if (!LicenseManager2.IsResourcesVersionValid ||
                LicenseManager2.ResourcesVersion < VersionInfo.OldestCompatibleNativeResourceVersion) {
                var testNoticeWindow = new TestNoticeWindow();
                testNoticeWindow.ShowDialog();
            }

            // Only validity enables the add-in. Valid but older resources show the notice above
            // and are still enabled, while invalid ones show it and stay disabled.
            if (LicenseManager2.IsResourcesVersionValid) {
                _isEnabled = true;
            }

            InitializeAddIns();
        }

        /// <summary>
        /// Pushes the final IsActive state onto the controls and runs the active-only startup work.
        /// It then marks the manager initialized and treats the current explorer as just activated
        /// and selected. It ends by installing the certificate callback, which happens even while
        /// the add-in is disabled.
        /// </summary>
        private void InitializeAddIns() {
            SetEnabledCheckboxes();
            if (IsActive) {
                // The first-start window, the update cleanup and check, and the inline response
                // wiring run only while active, in this order.
                if (SettingsService.GetSettingValue<bool>(SettingKeys.DisplayFirstStartWindow)) {
                    DisplayFirstStart();
                }
                UpdateManager.FlushUpdatePackagesAppDataDirectory();
                UpdateManager.CheckForUpdateAtStartup();
                EmailInlineResponseManager.Connect(InlineComposeRibbonInsertTemplateRibbonMenu, InlineComposeRibbonGreetingRibbonMenu);
            }

            // Must come before the OnExplorerSelectionChange call below, which returns early while
            // IsInitialized is false.
            IsInitialized = true;

            Explorer activeExplorer = null;
            try {
                // Activation is handled before selection so that the ItemEvents entry for this
                // window exists when the selection handler looks it up.
                activeExplorer = OutlookApplication.ActiveExplorer();
                OnExplorerActivated(activeExplorer);
                OnExplorerSelectionChange(activeExplorer);
            }
            finally {
                if (activeExplorer != null) {
                    // Releases the COM reference from ActiveExplorer whether or not the handlers
                    // threw.
                    Marshal.ReleaseComObject(activeExplorer);
                }
            }

            if (_certificateValidationCallback == null) {
                _certificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }
            // ServicePointManager.ServerCertificateValidationCallback is global to the AppDomain,
            // so this check applies to every ServicePointManager-based HTTPS request in the
            // process, not only the add-in's own.
            ServicePointManager.ServerCertificateValidationCallback = _certificateValidationCallback;
        }

        /// <summary>
        /// Only the CommandBar interface has standard items to reset. In Ribbon mode this does
        /// nothing.
        /// </summary>
        public void InitializeCommandBarService() {
            if (ExplorerUserInterfaceType == ExplorerUserInterfaceType.CommandBar) {
                CommandBarService.ResetAllStandardItems();
            }
        }

        /// <summary>
        /// Copies IsActive onto the explorer, inline compose and inspector controls. The explorer
        /// and inline properties used here must already be set, or this throws
        /// NullReferenceException. The two command bar popups are also refreshed through
        /// CommandBarService, so PreInitialize has to have injected it before this runs.
        /// </summary>
        private void SetEnabledCheckboxes() {
            this.MailInspectorFormsCollectionItem.Enabled = this.IsActive;
            this.ExplorerReplWithTemplateRibbonMenu.Enabled = this.IsActive;
            this.ExplorerNewMailFromTemplateRibbonMenu.Enabled = this.IsActive;
            this.ExplorerSettingsRibbonButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsOfSameConversationRibbonButton.Enabled = this.IsActive;
            this.ExplorerSearchRibbonMenu.Enabled = this.IsActive;
            this.InlineComposeRibbonInsertTemplateRibbonMenu.Enabled = this.IsActive;
            this.InlineComposeRibbonGreetingRibbonMenu.Enabled = this.IsActive;
            this.ExplorerReplyWithTemplateCommandBarPopup.Enabled = this.IsActive;
            this.ExplorerNewMailFromTemplateCommandBarPopup.Enabled = this.IsActive;
            this.CommandBarService.RefreshReplyWithTemplatePopup(this.ExplorerReplyWithTemplateCommandBarPopup);
            this.CommandBarService.RefreshNewMailFromTemplatePopup(this.ExplorerNewMailFromTemplateCommandBarPopup);
            this.ExplorerSearchCommandBarPopup.Enabled = this.IsActive;
            this.ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Enabled = this.IsActive;
            this.ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Enabled = this.IsActive;
            // Each ?. assignment is skipped when that inspector ribbon control is null, unlike the
            // explorer controls above.
            this._mailInspectorRibbonControls.InsertTemplateRibbonButton?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.InsertTemplateRibbonDropDown?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.ReplyWithTemplateRibbonDropDown?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.NewMailFromTemplateRibbonDropDown?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.GreetingRibbonDropDown?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.ByeRibbonDropDown?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.SettingsRibbonButton?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.NoteRibbonButton?.Enabled = this.IsActive;
            this.MailInspectorRibbonControls.StartBulkSendMailAssistantButton?.Enabled = this.IsActive;
            this.ExplorerSettingsCommandBarButton.Enabled = this.IsActive;
        }

        /// <summary>
        /// Creates at most one ItemEvents per explorer window handle; activating the same window
        /// again finds the existing entry and does nothing. BuildUp fills the new object's
        /// dependency properties from the container before it is stored.
        /// </summary>
        public void OnExplorerActivated(Explorer explorer) {
            ItemEvents itemEvents = null;
            IntPtr explorerWindowHandle = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
            if (!_itemEvents.Any(val => val.ExplorerHandle == explorerWindowHandle)) {
                itemEvents = new ItemEvents(ADXAddinModule.CurrentInstance, explorerWindowHandle);

                DependencyManager.Container.BuildUp<ItemEvents>(itemEvents);
                _itemEvents.Add(itemEvents);
            }
        }

        /// <summary>
        /// Disconnects every ItemEvents whose handle matches the closed window, then removes them.
        /// Removing inside the foreach would change the list while Where is still enumerating it,
        /// which throws.
        /// </summary>
        public void OnExplorerClosed(Explorer explorer) {
            ItemEvents itemEvents = null;
            IntPtr explorerWindowHandle = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
            foreach (ItemEvents item in _itemEvents.Where(val => val.ExplorerHandle == explorerWindowHandle)) {
                itemEvents = item;
                itemEvents.RemoveConnection();
            }
            _itemEvents.RemoveAll((ItemEvents val) => val.ExplorerHandle == explorerWindowHandle);
        }

        /// <summary>
        /// Moves this explorer's ItemEvents connection to the newly selected mail, then refreshes
        /// which template and search commands are enabled. Does nothing while the add-in is
        /// disabled or before InitializeAddIns has set IsInitialized.
        /// </summary>
        public void OnExplorerSelectionChange(Explorer explorer) {
            ItemEvents itemEvents = null;
            MailItem item = null;
            if (!this.IsActive || !this.IsInitialized) {
                return;
            }

            IntPtr explorerWindowHandle = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
            // First throws InvalidOperationException if OnExplorerActivated was never called for
            // this window handle, so activation has to precede selection changes.
            itemEvents = _itemEvents.First(val => val.ExplorerHandle == explorerWindowHandle);
            // Drops the connection to the previous selection before connecting to the new one.
            // With no mail selected, the entry stays disconnected.
            if (itemEvents.IsConnected) {
                itemEvents.RemoveConnection();
            }

            if (_logger.IsEnabled(LogLevel.Trace)) {
                _logger.Log(LogLevel.Trace, "itemEvents.ConnectTo");
            }

            item = EmailService.GetSelectedMail();
            if (item != null) {
                if (_logger.IsEnabled(LogLevel.Trace)) {
                    _logger.Log(LogLevel.Trace, "itemEvents.ConnectTo: item != null");
                }

                itemEvents.ConnectTo(item, true);
            } else {
                if (_logger.IsEnabled(LogLevel.Trace)) {
                    _logger.Log(LogLevel.Trace, "itemEvents.ConnectTo: item == null");
                }
            }

            switch (ExplorerUserInterfaceType) {
                case ExplorerUserInterfaceType.CommandBar:
                    CommandBarPopupPreparePopup();
                    break;
                case ExplorerUserInterfaceType.Ribbon:
                    RibbonPopupPreparePopup();
                    break;
                default:
                    // Any value other than CommandBar or Ribbon is rejected with an
                    // InvalidOperationException that names the value.
                    throw new InvalidOperationException(string.Format("ExplorerUserInterfaceType of value {0} is not supported", ExplorerUserInterfaceType));
            }
        }

        /// <summary>
        /// Re-enables the reply-with-template popup on each selection, then turns it off again when
        /// EmailService reports special folders for the selected mail's mailbox. With nothing
        /// selected it stays enabled, and the new-mail popup is not touched.
        /// </summary>
        private void CommandBarPopupPreparePopup() {
            MailItem item = null;
            this.ExplorerReplyWithTemplateCommandBarPopup.Enabled = true;
            item = EmailService.GetSelectedMail();
            if (item != null) {
                if (EmailService.DoesMailboxHaveSpecialFolders(item)) {
                    this.ExplorerReplyWithTemplateCommandBarPopup.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Forwards to EmailInlineResponseManager, which BuildUp in PreInitialize injects.
        /// </summary>
        public void OnInlineResponseClosed() {
            EmailInlineResponseManager.OnInlineResponseClosed();
        }

        public void OnInlineResponseOpened() {
            EmailInlineResponseManager.OnInlineResponseOpened();
        }

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed on another thread between the
        /// null test and the call cannot make the call hit null.
        /// </summary>
        public void OnKeyboardShortCutPressed(string shortcutName) {
            EventHandler<KeyboardShortcutEventArgs> eventHandler = KeyboardShortcutPressed;
            if (eventHandler != null) {
                eventHandler(this, new KeyboardShortcutEventArgs(shortcutName));
            }
        }

        /// <summary>   
        /// Shuts down the WPF Application object and its dispatcher.
        /// </summary>
        public void OnOutlookExit() {
            // The null test covers an exit before EnsureWPFInitialized ever ran.
            if (_wpfApplication != null) {
                this._wpfApplication.Shutdown();
            }
        }

        public void OpenHelp() {
            HelpManager.ShowUserGuideToc();
        }

        /// <summary>
        /// Returns whichever dispatcher PreInitialize or EnsureWPFInitialized stored last; it is
        /// null before either has run.
        /// </summary>
        public Dispatcher UiDispatcher {
            get { return _uiDispatcher; }
        }

        /// <summary>
        /// Creates the WPF Application only once; later calls see the stored instance and return.
        /// Only one Application may exist per AppDomain, so this guard also keeps a second
        /// construction from throwing.
        /// </summary>
        public void EnsureWPFInitialized() {
            ResourceDictionary resourceDictionary = null;
            if (this._wpfApplication == null) {
                // With OnExplicitShutdown, set below, closing the add-in's dialogs never ends the
                // Application; only the Shutdown call in OnOutlookExit does.
                this._wpfApplication = new System.Windows.Application();

                // ShutdownMode: OnMainWindowClose, OnLastWindowClose, OnExplicitShutdown
                this._wpfApplication.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // Unhandled exceptions on this Application's dispatcher go to
                // AppDispatcherUnhandledException.
                this._wpfApplication.DispatcherUnhandledException += AppDispatcherUnhandledException;

                resourceDictionary = new ResourceDictionary();
                // A pack URI that loads ApplicationResources.xaml from the rad.ReplyAssistant.Core
                // assembly. Merging it into Application.Resources lets every window find these
                // resources by key.
                resourceDictionary.Source = new Uri("pack://application:,,,/rad.ReplyAssistant.Core;component/ApplicationResources.xaml", UriKind.Absolute);
                this._wpfApplication.Resources.MergedDictionaries.Add(resourceDictionary);

                // The Telerik theme and the animation switch are global settings that affect all
                // Telerik controls in the process.
                StyleManager.ApplicationTheme = new Windows8Theme();
                AnimationManager.IsGlobalAnimationEnabled = false;

                // Replaces the dispatcher PreInitialize stored with the one owned by the new
                // Application, which belongs to the creating thread.
                _uiDispatcher = this._wpfApplication.Dispatcher;
            }
        }

        /// <summary>
        /// Logs the exception and marks it handled, so WPF does not rethrow it and the dispatcher
        /// keeps running inside the host process.
        /// </summary>
        void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            EventLogger.Instance.LogException(e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// After the AdxModule has been loaded, this method will be called
        /// </summary>
        public void PreInitialize() {
            // Order matters. Resolvers, the database and the names cache come first, then the
            // container registrations, then BuildUp. The settings read, handler wiring and
            // localization load follow, and the settings read depends on the injected
            // SettingsService.
            NamesCache namesCache = null;
            ADXOlInspectorLayout inspectorLayout;
            LocString locString = null;

            DependencyManager.Container.RegisterUnityResolvers();
            _databaseManager = new DatabaseManager();
            // Connected before the factory registered below can create any database context from
            // it.
            _databaseManager.ConnectToDatabase();
            namesCache = new NamesCache();
            namesCache.LoadCache();

            var container = DependencyManager.Container;
            // RegisterInstance shares these exact objects. OutlookApplication and ImageList256
            // come from the host and must be assigned before PreInitialize, so the registered
            // values are the real ones.
            container.RegisterInstance(OutlookApplication);
            container.RegisterInstance(ImageList256);
            container.RegisterInstance(_databaseManager);
            container.RegisterInstance(namesCache);
            // ContainerControlledLifetimeManager gives one shared instance per container for each
            // type registered this way, created on first resolve.
            container.RegisterType<LanguageDetector>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            // Transient with a factory: every resolve of IDatabaseContext calls
            // CreateDatabaseContext on _databaseManager and returns a new context.
            container.RegisterType<IDatabaseContext>(
                new TransientLifetimeManager(), new InjectionMember[1]
                    {
                        new InjectionFactory(x => _databaseManager.CreateDatabaseContext())
                    });
            container.RegisterType<EmailAnalyzer>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<NameHelper>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<TemplateService>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<GreetingHelper>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<EmailService>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<RibbonService>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<ClipboardHelper>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<ActionQueue>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<MailItemTracker>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<ISettingsService, SettingsService>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);

            // Forms and editor windows are transient, so each resolve builds a new one, while
            // EditEmailTemplateWindowManager is shared.
            container.RegisterType<MailInspectorForm>(new TransientLifetimeManager(), new InjectionMember[0]);

            container.RegisterType<EditEmailTemplateWindow>(new TransientLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<EditEmailTemplateWindowManager>(new ContainerControlledLifetimeManager(), new InjectionMember[0]);
            container.RegisterType<EditContactInfoWindow>(new TransientLifetimeManager(), new InjectionMember[0]);

            // Fills this object's [Dependency] properties, such as SettingsService and
            // EmailService, from the registrations above. It must come after them and before any
            // use of those properties, including SetEnabledCheckboxes in Initialize.
            container.BuildUp<ApplicationManager>(this);

            // ToEnum turns the stored setting string into an ADXOlInspectorLayout, which is then
            // copied onto the inspector form item.
            inspectorLayout = SettingsService.GetSettingValue<string>(SettingKeys.InspectorLayout).ToEnum<ADXOlInspectorLayout>();
            if (_logger.IsEnabled(LogLevel.Trace)) {
                _logger.Log(LogLevel.Trace, "inspectorLayout : {0}", inspectorLayout);
            }
            this.MailInspectorFormsCollectionItem.InspectorLayout = inspectorLayout;

            // Each handler is added with +=, so calling PreInitialize more than once would make
            // each click run its handler that many times.
            this.ExplorerNewMailFromTemplateRibbonMenu.OnCreate += OnCreateNewMailFromTemplateRibbonMenu;
            this.ExplorerReplWithTemplateRibbonMenu.OnCreate += OnCreateReplyWithTemplateRibbonMenu;
            this.InsertTemplateKeyboardShortcut.Action += InsertTemplateKeyboardShortcutAction;
            ExplorerSettingsRibbonButton.OnClick += ExplorerSettingsRibbonButtonOnClick;
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.OnClick += ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButtonOnClick;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.OnClick += ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButtonOnClick;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.OnClick += ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButtonOnClick;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.OnClick += ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButtonOnClick;
            ExplorerSearchEmailsOfSameConversationRibbonButton.OnClick += ExplorerSearchEmailsOfSameConversationRibbonButtonOnClick;
            InlineComposeRibbonNoteRibbonButton.OnClick += InlineComposeRibbonNoteRibbonButtonOnClick;

            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Click += ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButtonClick;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Click += ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButtonClick;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Click += ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButtonClick;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Click += ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButtonClick;
            ExplorerSettingsCommandBarButton.Click += ExplorerSettingsCommandBarButtonClick;

            locString = new LocString();
            locString.Key = "ribbonContextMenuLookUpFromSameSenderInAllFolders";
            locString.DefaultValue = "ribbonContextMenuLookUpWithSameSubjectInAllFolders";
            LocManager.Current = LocManager.Load(locString);

            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Opens the help topic "note". Unlike the command handlers, it runs whether or not the
        /// add-in is active.
        /// </summary>
        private void InlineComposeRibbonNoteRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            HelpManager.ShowHelp("note");
        }

        /// <summary>
        /// Disconnects every tracked ItemEvents, then disposes the command bar service and the
        /// database manager. The null tests allow a call when PreInitialize never injected or
        /// created them.
        /// </summary>
        public void Shutdown() {
            foreach (ItemEvents itemEvents in _itemEvents) {
                itemEvents.RemoveConnection();
            }

            if (CommandBarService != null) {
                CommandBarService.Dispose();
            }

            if (_databaseManager != null) {
                _databaseManager.Dispose();
            }
        }

        /// <summary>
        /// When inactive, the menu's content is left unfilled. When active, RibbonService fills it
        /// from the creation arguments.
        /// </summary>
        private void OnCreateNewMailFromTemplateRibbonMenu(object sender, ADXRibbonCreateMenuEventArgs args) {
            if (!IsActive) {
                return;
            }

            RibbonService.UpdateNewMailFromTemplateRibbonMenu(args);
        }

        private void OnCreateReplyWithTemplateRibbonMenu(object sender, ADXRibbonCreateMenuEventArgs args) {
            if (!IsActive) {
                return;
            }

            RibbonService.UpdateReplyWithTemplateRibbonMenu(args);
        }

        /// <summary>
        /// Builds an Outlook search query from the sender address and searches all folders; an
        /// address written as X becomes from:"X". Mails without a sender address trigger no search.
        /// The fetched MailItem is released in finally, including after the inactive-free early
        /// paths.
        /// </summary>
        private void SearchEmailsFromSameSenderInAllFolders() {
            MailItem mailItem = null;
            if (!IsActive) {
                return;
            }

            try {
                mailItem = EmailService.GetSelectedMail();
                if (mailItem != null && !String.IsNullOrWhiteSpace(mailItem.SenderEmailAddress)) {
                    string searchKeyword = mailItem.SenderEmailAddress;
                    string query = string.Format("from:\"{0}\"", searchKeyword);
                    SearchEmails(query, OlSearchScope.olSearchScopeAllFolders);
                }
            }
            finally {
                if (mailItem != null) {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Builds the same from:"..." query as SearchEmailsFromSameSenderInAllFolders, but limits
        /// the search to the current folder.
        /// </summary>
        private void SearchEmailsFromSameSenderInCurrentFolder() {
            MailItem mailItem = null;
            if (!IsActive) {
                return;
            }

            try {
                mailItem = EmailService.GetSelectedMail();
                if (mailItem != null && !String.IsNullOrWhiteSpace(mailItem.SenderEmailAddress)) {
                    string searchKeyword = mailItem.SenderEmailAddress;
                    string query = string.Format("from:\"{0}\"", searchKeyword);
                    SearchEmails(query, OlSearchScope.olSearchScopeCurrentFolder);
                }
            }
            finally {
                if (mailItem != null) {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Searches all folders for subject:"&lt;subject&gt;"; for example, subject Invoice 42
        /// gives subject:"Invoice 42". The subject of the item that
        /// EmailService.GetMailItemFromInspector returns is preferred when there is one. Otherwise
        /// the selected mail's own subject is used.
        /// </summary>
        private void SearchEmailsWithSameSubjectInAllFolders() {
            MailItem mailItem = null, inspectorMailItem = null;
            if (!IsActive) {
                return;
            }

            try {
                mailItem = EmailService.GetSelectedMail();
                if (mailItem == null) {
                    return;
                }

                inspectorMailItem = EmailService.GetMailItemFromInspector(mailItem);
                string query;
                if (inspectorMailItem != null) {
                    query = string.Format("subject:\"{0}\"", inspectorMailItem.Subject);
                }
                else {
                    query = string.Format("subject:\"{0}\"", mailItem.Subject);
                }
                SearchEmails(query, OlSearchScope.olSearchScopeAllFolders);
            }
            finally {
                // Both COM references are released here, the inspector item first. The early
                // return after a null selection still passes through this finally.
                if (inspectorMailItem != null) {
                    Marshal.ReleaseComObject(inspectorMailItem);
                }

                if (mailItem != null) {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Works like SearchEmailsWithSameSubjectInAllFolders, but scoped to the current folder.
        /// </summary>
        private void SearchEmailsWithSameSubjectInCurrentFolder() {
            MailItem mailItem = null, inspectorMailItem = null;
            if (!IsActive) {
                return;
            }

            try {
                mailItem = EmailService.GetSelectedMail();
                if (mailItem == null) {
                    return;
                }

                inspectorMailItem = EmailService.GetMailItemFromInspector(mailItem);
                string query;
                if (inspectorMailItem != null) {
                    query = string.Format("subject:\"{0}\"", inspectorMailItem.Subject);
                }
                else {
                    query = string.Format("subject:\"{0}\"", mailItem.Subject);
                }
                SearchEmails(query, OlSearchScope.olSearchScopeCurrentFolder);
            }
            finally {
                if (inspectorMailItem != null) {
                    Marshal.ReleaseComObject(inspectorMailItem);
                }

                if (mailItem != null) {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Searches all folders for the conversation of the selected mail: the topic of its first
        /// mail (EmailService.GetConversationRoot), which replies and forwards of it share.
        /// </summary>
        private void SearchEmailsOfSameConversation() {
            MailItem mailItem = null, rootMailItem = null;
            if (!IsActive) {
                return;
            }

            try {
                mailItem = EmailService.GetSelectedMail();
                if (mailItem == null) {
                    return;
                }

                rootMailItem = EmailService.GetConversationRoot(mailItem);
                // Prefers the root mail's ConversationTopic and uses the selected mail's topic
                // when no root is found. A blank topic falls back to the selected mail's subject,
                // so a mail with an empty topic and subject Hello searches subject:"Hello".
                string topic = (rootMailItem ?? mailItem).ConversationTopic;
                if (String.IsNullOrWhiteSpace(topic)) {
                    topic = mailItem.Subject;
                }
                string query = string.Format("subject:\"{0}\"", topic);
                SearchEmails(query, OlSearchScope.olSearchScopeAllFolders);
            }
            finally {
                // GetConversationRoot may answer the selected mail itself, which is released once.
                if (rootMailItem != null && !ReferenceEquals(rootMailItem, mailItem)) {
                    Marshal.ReleaseComObject(rootMailItem);
                }

                if (mailItem != null) {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Does nothing while inactive. Otherwise it opens the settings window through a
        /// SettingsWindowManager resolved from the container on each call.
        /// </summary>
        private void OpenSettings() {
            if (!IsActive) {
                return;
            }

            DependencyManager.Container.Resolve<SettingsWindowManager>().OpenSettingsWindow();
        }

        /// <summary>
        /// Ignored while inactive; otherwise passed on as KeyboardShortcutPressed under the name
        /// InsertTemplate, and listeners decide what to insert.
        /// </summary>
        private void InsertTemplateKeyboardShortcutAction(object sender) {
            if (!IsActive) {
                return;
            }

            OnKeyboardShortCutPressed("InsertTemplate");
        }

        /// <summary>
        /// Resolved from the container so its dependencies are injected. ShowDialog blocks
        /// InitializeAddIns until the window closes, so the update cleanup and check wait for it.
        /// </summary>
        private void DisplayFirstStart() {
            FirstStartWindow firstStartWindow = null;
            if (_logger.IsEnabled(LogLevel.Trace)) {
                _logger.Log(LogLevel.Trace, "DisplayFirstStart");
            }

            firstStartWindow = DependencyManager.Container.Resolve<FirstStartWindow>();
            firstStartWindow.ShowDialog();
        }

        /// <summary>
        /// Runs the query in the active explorer with the given scope. With no active explorer
        /// nothing happens, and the explorer's COM reference is released afterwards.
        /// </summary>
        private void SearchEmails(string query, OlSearchScope scope) {
            Explorer activeExplorer = null;
            try {
                activeExplorer = OutlookApplication.ActiveExplorer();
                if (activeExplorer != null) {
                    activeExplorer.Search(query, scope);
                }
            }
            finally {
                if (activeExplorer != null) {
                    Marshal.ReleaseComObject(activeExplorer);
                }
            }
        }

        /// <summary>
        /// Re-enables the reply menu and the five search buttons on every selection, then disables
        /// all six again if EmailService reports special folders for the selected mail's mailbox.
        /// With nothing selected they stay enabled, and the new-mail menu is not touched here.
        /// </summary>
        private void RibbonPopupPreparePopup() {
            MailItem item = null;
            this.ExplorerReplWithTemplateRibbonMenu.Enabled = true;
            this.ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Enabled = true;
            this.ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Enabled = true;
            this.ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Enabled = true;
            this.ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Enabled = true;
            this.ExplorerSearchEmailsOfSameConversationRibbonButton.Enabled = true;

            item = EmailService.GetSelectedMail();
            if (item != null) {
                if (EmailService.DoesMailboxHaveSpecialFolders(item)) {
                    this.ExplorerReplWithTemplateRibbonMenu.Enabled = false;
                    this.ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Enabled = false;
                    this.ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Enabled = false;
                    this.ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Enabled = false;
                    this.ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Enabled = false;
                    this.ExplorerSearchEmailsOfSameConversationRibbonButton.Enabled = false;
                }
            }
        }

        public void OpenHelp(string topic) {
            HelpManager.ShowHelp(topic);
        }

        /// <summary>
        /// Explicit checks go straight to UpdateManager, unlike CheckForUpdateAtStartup, which
        /// InitializeAddIns runs only while active.
        /// </summary>
        public void CheckForUpdateExplicit() {
            UpdateManager.CheckForUpdateExplicit();
        }

        /// <summary>
        /// The ribbon and command bar handlers share the private methods above, so both interfaces
        /// behave alike and the IsActive test lives in one place.
        /// </summary>
        private void ExplorerSettingsRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            OpenSettings();
        }

        private void ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            SearchEmailsFromSameSenderInAllFolders();
        }

        private void ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            SearchEmailsFromSameSenderInCurrentFolder();
        }

        private void ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            SearchEmailsWithSameSubjectInAllFolders();
        }

        private void ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            SearchEmailsWithSameSubjectInCurrentFolder();
        }

        private void ExplorerSearchEmailsOfSameConversationRibbonButtonOnClick(object sender, IRibbonControl control, bool pressed) {
            SearchEmailsOfSameConversation();
        }

        /// <summary>
        /// Command bar click handlers take only the sender and call the same search methods as the
        /// ribbon handlers.
        /// </summary>
        private void ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButtonClick(object sender) {
            SearchEmailsFromSameSenderInAllFolders();
        }

        private void ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButtonClick(object sender) {
            SearchEmailsFromSameSenderInCurrentFolder();
        }

        private void ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButtonClick(object sender) {
            SearchEmailsWithSameSubjectInAllFolders();
        }

        private void ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButtonClick(object sender) {
            SearchEmailsWithSameSubjectInCurrentFolder();
        }

        private void ExplorerSettingsCommandBarButtonClick(object sender) {
            OpenSettings();
        }
        #endregion //Methods
    }
}
