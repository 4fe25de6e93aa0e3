/*
 * Hosts the Outlook add-in module. It builds the ribbon tabs, the legacy command bar, a keyboard
 * shortcut and a form region, and forwards Outlook lifecycle and UI events to the shared
 * ApplicationManager singleton. On AddinInitialize it sets up exception handling and logging and
 * picks the ribbon or the command bar from the host's major version. It then runs
 * PreInitializeApp, which derives the UI culture, hands the controls to ApplicationManager and
 * localizes captions, and after that InitializeApp; flags make repeat calls return at once. Click
 * handlers open a window, delegate to ApplicationManager or launch a URL, and OnError unwraps
 * framework exceptions before passing them to ExceptionHelper.
 */
using AddinExpress.MSO;
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using rad.ReplyAssistant.Core.Logging;

namespace zalnomex.ReplyAssistant.Addin 
{
    /// <summary>
    /// The ProgId and Guid form the COM identity the add-in is registered under. A new Guid makes
    /// COM see a different class from the one already registered.
    /// </summary>
    [ProgIdAttribute("ReplyAssistantAddin")]
    [GuidAttribute("32029E8C-763C-449A-B776-9B1DFA288D94")]
    public class AddinModule : ADXAddinModule 
    {
        /// <summary>
        /// Private window-message id one above WM_USER. C# resolves constants regardless of
        /// declaration order, so using WM_USER before its declaration is valid.
        /// </summary>
        private const Int32 APPINIT_WM_USER_MESSAGE = WM_USER + 1;
        /// <summary>
        /// WM_USER is the Windows base value for application-defined messages; lower ids are
        /// reserved for system messages.
        /// </summary>
        private const Int32 WM_USER = 0x0400;

        /// <summary>
        /// Set at the start of PreInitializeApp. Later calls return immediately, so culture setup
        /// and control hand-off run at most once.
        /// </summary>
        private Boolean isAppPreinitialized = false;
        /// <summary>
        /// Same once-only guard for InitializeApp, so ApplicationManager.Current.Initialize is
        /// called at most once per module instance.
        /// </summary>
        private Boolean isAppInitialized = false;

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Command bar used when the host's major version is below 14. For newer hosts
        /// AddinModule_OnAddinInitialize hides it and turns off UseForRibbon, so it never shows
        /// beside the ribbon group.
        /// </summary>
        private ADXOlExplorerCommandBar ExplorerCommandBar;
        private ADXCommandBarButton ExplorerHelpAboutCommandBarButton;
        private ADXRibbonButton ExplorerHelpAboutRibbonButton;
        private ADXRibbonButton ExplorerHelpCheckForUpdateButton;
        private ADXCommandBarButton ExplorerHelpCheckForUpdateCommandBarButton;
        private ADXCommandBarButton ExplorerHelpOpenCommandBarButton;
        private ADXRibbonButton ExplorerHelpOpenRibbonButton;
        private ADXRibbonButton ExplorerHelpOpenSupportCenterButton;
        private ADXCommandBarButton ExplorerHelpOpenSupportCenterCommandBarButton;
        private ADXRibbonButton ExplorerHelpOpenWebsiteButton;
        private ADXCommandBarButton ExplorerHelpOpenWebsiteCommandBarButton;
        private ADXRibbonMenu ExplorerHelpRibbonMenu;
        private ADXRibbonTab ExplorerMailRibbonTab;
        private ADXCommandBarPopup ExplorerNewMailFromTemplateCommandBarPopup;
        private ADXRibbonMenu ExplorerNewMailFromTemplateRibbonMenu;
        private ADXRibbonMenu ExplorerReplyWithTemplateRibbonMenu;
        private ADXRibbonGroup ExplorerReplyAssistantRibbonGroup;
        private ADXCommandBarPopup ExplorerReplyWithTemplateCommandBarPopup;
        private ADXCommandBarPopup ExplorerSearchCommandBarPopup;
        private ADXCommandBarButton ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton;
        private ADXRibbonButton ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton;
        private ADXCommandBarButton ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton;
        private ADXRibbonButton ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton;
        private ADXCommandBarButton ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton;
        private ADXRibbonButton ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton;
        private ADXCommandBarButton ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton;
        private ADXRibbonButton ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton;
        private ADXRibbonMenu ExplorerSearchRibbonMenu;
        private ADXCommandBarButton ExplorerSettingsCommandBarButton;
        private ADXRibbonButton ExplorerSettingsRibbonButton;
        private ADXCommandBarPopup ExplorerHelpCommandBarPopup;
        /// <summary>
        /// The Image properties in InitializeComponent are positions in these lists, so reordering
        /// the SetKeyName entries silently swaps icons on the controls.
        /// </summary>
        private System.Windows.Forms.ImageList Images16CommandBar;
        private System.Windows.Forms.ImageList Images32;
        private ADXRibbonGroup InlineComposeRibbonGroup;
        private ADXRibbonMenu InlineComposeRibbonInsertTemplateRibbonMenu;
        private ADXRibbonButton InlineComposeRibbonNoteRibbonButton;
        private ADXRibbonMenu InlineComposeRibbonGreetingRibbonMenu;
        private ADXRibbonTab InlineComposeRibbonTab;
        /// <summary>
        /// Keyboard shortcut handed to ApplicationManager in PreInitializeApp. HandleShortcuts is
        /// set to true on the module in InitializeComponent, which lets the module process
        /// shortcuts.
        /// </summary>
        private ADXKeyboardShortcut InsertTemplateKeyboardShortcut;
        private ADXRibbonButton MailInspectorBulkSendMailHelpRibbonButton;
        /// <summary>
        /// Form-region registration. FormClassName names the wrapper type as a string, so renaming
        /// or moving that class breaks the lookup without any compile error.
        /// </summary>
        private ADXOlFormsCollectionItem MailInspectorFormsCollectionItem;
        private ADXRibbonButton MailInspectorInsertClosingRibbonButton;
        private ADXRibbonMenu MailInspectorInsertPlaceholdersMenu;
        private ADXRibbonButton MailInspectorInsertSalutationRibbonButton;
        private ADXRibbonButton MailInspectorInsertToEmailRibbonButton;
        private ADXRibbonButton MailInspectorInsertToFirstnameRibbonButton;
        private ADXRibbonButton MailInspectorInsertToLastnameRibbonButton;
        private ADXRibbonButton MailInspectorInsertToNameRibbonButton;
        private ADXRibbonGroup MailInspectorBulkSendMailRibbonGroup;
        private ADXRibbonTab MailInspectorRibbonTab;
        private ADXRibbonButton MailInspectorStartBulkSendMailAssistantRibbonButton;
        private ADXOlFormsManager OlFormsManager;
        /// <summary>
        /// Outlook application events (quit, explorer activate/close/selection, inline response
        /// open/close) are wired in InitializeComponent to the OutlookEvents_* handlers below.
        /// </summary>
        private ADXOutlookAppEvents OutlookEvents;
        private ADXRibbonButton ExplorerSearchEmailsOfSameConversationRibbonButton;
        private ADXRibbonButton ExplorerPurchaseRibbonButton;
        private ADXCommandBarButton ExplorerPurchaseCommandBarButton;
        private ADXRibbonMenu MailInspectorInsertAdditionalFieldMenu;
        /// <summary>
        /// Large icon list shared with ApplicationManager through ImageList256 in PreInitializeApp,
        /// so indexes used elsewhere also depend on its order.
        /// </summary>
        private System.Windows.Forms.ImageList Images256;
        /// <summary>
        /// Hidden by default. PreInitializeApp shows it only when the "Debug" setting equals
        /// "true".
        /// </summary>
        private ADXRibbonMenu ExplorerDebugRibbonMenu;
        private ADXRibbonButton ExplorerDebugThrowExceptionButton;

        /// <summary>
        /// Creates every component, sets its layout and wires its events. The Explorer group goes
        /// into the built-in Mail tab after GroupMailRespond, and a mirror command bar covers older
        /// hosts. An inline-compose group goes into TabMessage under the TabComposeTools context,
        /// and a separate compose tab holds the mail-merge group. The captions set here are
        /// replaced by LocalizeAddInUi. The purchase buttons and the Debug menu start hidden.
        /// Dynamic menus start disabled, and their contents are not defined here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            ExplorerMailRibbonTab = new ADXRibbonTab(components);
            ExplorerReplyAssistantRibbonGroup = new ADXRibbonGroup(components);
            ExplorerReplyWithTemplateRibbonMenu = new ADXRibbonMenu(components);
            Images256 = new System.Windows.Forms.ImageList(components);
            ExplorerNewMailFromTemplateRibbonMenu = new ADXRibbonMenu(components);
            ExplorerSettingsRibbonButton = new ADXRibbonButton(components);
            ExplorerSearchRibbonMenu = new ADXRibbonMenu(components);
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton = new ADXRibbonButton(components);
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton = new ADXRibbonButton(components);
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton = new ADXRibbonButton(components);
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton = new ADXRibbonButton(components);
            ExplorerHelpRibbonMenu = new ADXRibbonMenu(components);
            ExplorerHelpOpenRibbonButton = new ADXRibbonButton(components);
            ExplorerHelpOpenSupportCenterButton = new ADXRibbonButton(components);
            ExplorerHelpOpenWebsiteButton = new ADXRibbonButton(components);
            ExplorerHelpCheckForUpdateButton = new ADXRibbonButton(components);
            ExplorerHelpAboutRibbonButton = new ADXRibbonButton(components);
            ExplorerPurchaseRibbonButton = new ADXRibbonButton(components);
            Images32 = new System.Windows.Forms.ImageList(components);
            OlFormsManager = new ADXOlFormsManager(components);
            MailInspectorFormsCollectionItem = new ADXOlFormsCollectionItem(components);
            OutlookEvents = new ADXOutlookAppEvents(components);
            InsertTemplateKeyboardShortcut = new ADXKeyboardShortcut(components);
            ExplorerSearchEmailsOfSameConversationRibbonButton = new ADXRibbonButton(components);
            InlineComposeRibbonTab = new ADXRibbonTab(components);
            InlineComposeRibbonGroup = new ADXRibbonGroup(components);
            InlineComposeRibbonInsertTemplateRibbonMenu = new ADXRibbonMenu(components);
            InlineComposeRibbonGreetingRibbonMenu = new ADXRibbonMenu(components);
            InlineComposeRibbonNoteRibbonButton = new ADXRibbonButton(components);
            ExplorerCommandBar = new ADXOlExplorerCommandBar(components);
            ExplorerReplyWithTemplateCommandBarPopup = new ADXCommandBarPopup(components);
            ExplorerNewMailFromTemplateCommandBarPopup = new ADXCommandBarPopup(components);
            ExplorerSettingsCommandBarButton = new ADXCommandBarButton(components);
            Images16CommandBar = new System.Windows.Forms.ImageList(components);
            ExplorerSearchCommandBarPopup = new ADXCommandBarPopup(components);
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton = new ADXCommandBarButton(components);
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton = new ADXCommandBarButton(components);
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton = new ADXCommandBarButton(components);
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton = new ADXCommandBarButton(components);
            ExplorerHelpCommandBarPopup = new ADXCommandBarPopup(components);
            ExplorerHelpOpenCommandBarButton = new ADXCommandBarButton(components);
            ExplorerHelpOpenSupportCenterCommandBarButton = new ADXCommandBarButton(components);
            ExplorerHelpOpenWebsiteCommandBarButton = new ADXCommandBarButton(components);
            ExplorerHelpCheckForUpdateCommandBarButton = new ADXCommandBarButton(components);
            ExplorerHelpAboutCommandBarButton = new ADXCommandBarButton(components);
            ExplorerPurchaseCommandBarButton = new ADXCommandBarButton(components);
            MailInspectorRibbonTab = new ADXRibbonTab(components);
            MailInspectorBulkSendMailRibbonGroup = new ADXRibbonGroup(components);
            MailInspectorStartBulkSendMailAssistantRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertPlaceholdersMenu = new ADXRibbonMenu(components);
            MailInspectorInsertSalutationRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertClosingRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertToFirstnameRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertToLastnameRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertToNameRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertToEmailRibbonButton = new ADXRibbonButton(components);
            MailInspectorInsertAdditionalFieldMenu = new ADXRibbonMenu(components);
            MailInspectorBulkSendMailHelpRibbonButton = new ADXRibbonButton(components);
            ExplorerDebugRibbonMenu = new ADXRibbonMenu(components);
            ExplorerDebugThrowExceptionButton = new ADXRibbonButton(components);
            // 
            // ExplorerMailRibbonTab
            // 
            ExplorerMailRibbonTab.Caption = "ExplorerMailRibbonTab";
            ExplorerMailRibbonTab.Controls.Add(ExplorerReplyAssistantRibbonGroup);
            ExplorerMailRibbonTab.Id = "adxRibbonTab_56e193ec4015494f97bd35c8749741d9";
            ExplorerMailRibbonTab.IdMso = "TabMail";
            ExplorerMailRibbonTab.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerReplyAssistantRibbonGroup
            // 
            ExplorerReplyAssistantRibbonGroup.Caption = "Reply Assistant";
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerReplyWithTemplateRibbonMenu);
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerNewMailFromTemplateRibbonMenu);
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerSettingsRibbonButton);
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerSearchRibbonMenu);
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerHelpRibbonMenu);
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerPurchaseRibbonButton);
            ExplorerReplyAssistantRibbonGroup.Controls.Add(ExplorerDebugRibbonMenu);
            ExplorerReplyAssistantRibbonGroup.Id = "adxRibbonGroup_3fba97636682486bae34c41ab7ee47f9";
            ExplorerReplyAssistantRibbonGroup.Image = 17;
            ExplorerReplyAssistantRibbonGroup.ImageList = Images256;
            ExplorerReplyAssistantRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerReplyAssistantRibbonGroup.InsertAfterIdMso = "GroupMailRespond";
            ExplorerReplyAssistantRibbonGroup.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerReplyWithTemplateRibbonMenu
            // 
            ExplorerReplyWithTemplateRibbonMenu.Caption = "Antworten";
            ExplorerReplyWithTemplateRibbonMenu.Dynamic = true;
            ExplorerReplyWithTemplateRibbonMenu.Enabled = false;
            ExplorerReplyWithTemplateRibbonMenu.Id = "adxRibbonMenu_cefe22134d3d40efabd6fd17df710c09";
            ExplorerReplyWithTemplateRibbonMenu.Image = 18;
            ExplorerReplyWithTemplateRibbonMenu.ImageList = Images256;
            ExplorerReplyWithTemplateRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerReplyWithTemplateRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerReplyWithTemplateRibbonMenu.Size = ADXRibbonXControlSize.Large;
            // 
            // Images256
            // 
            Images256.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("Images256.ImageStream");
            Images256.TransparentColor = System.Drawing.Color.Transparent;
            Images256.Images.SetKeyName(0, "Folder-05.png");
            Images256.Images.SetKeyName(1, "Chat.png");
            Images256.Images.SetKeyName(2, "Mail.png");
            Images256.Images.SetKeyName(3, "Settings-02.png");
            Images256.Images.SetKeyName(4, "Help.png");
            Images256.Images.SetKeyName(5, "Search-Find.png");
            Images256.Images.SetKeyName(6, "Business-Man-Find.png");
            Images256.Images.SetKeyName(7, "View-Mail.png");
            Images256.Images.SetKeyName(8, "Dialog-Box-About.png");
            Images256.Images.SetKeyName(9, "Web.png");
            Images256.Images.SetKeyName(10, "Telephone -02.png");
            Images256.Images.SetKeyName(11, "RSS.png");
            Images256.Images.SetKeyName(12, "Business-Man-01.png");
            Images256.Images.SetKeyName(13, "Align-Center.png");
            Images256.Images.SetKeyName(14, "de.png");
            Images256.Images.SetKeyName(15, "Field.png");
            Images256.Images.SetKeyName(16, "Shopping-04.png");
            Images256.Images.SetKeyName(17, "AppIcon.png");
            Images256.Images.SetKeyName(18, "Reply.png");
            Images256.Images.SetKeyName(19, "Chat.png");
            Images256.Images.SetKeyName(20, "BulkMailSend.png");
            // 
            // ExplorerNewMailFromTemplateRibbonMenu
            // 
            ExplorerNewMailFromTemplateRibbonMenu.Caption = "Neue E-Mail";
            ExplorerNewMailFromTemplateRibbonMenu.Dynamic = true;
            ExplorerNewMailFromTemplateRibbonMenu.Enabled = false;
            ExplorerNewMailFromTemplateRibbonMenu.Id = "adxRibbonMenu_73c1c7968bbd47e4bdc63d0d81912660";
            ExplorerNewMailFromTemplateRibbonMenu.Image = 2;
            ExplorerNewMailFromTemplateRibbonMenu.ImageList = Images256;
            ExplorerNewMailFromTemplateRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerNewMailFromTemplateRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerSettingsRibbonButton
            // 
            ExplorerSettingsRibbonButton.Caption = "Einstellungen";
            ExplorerSettingsRibbonButton.Enabled = false;
            ExplorerSettingsRibbonButton.Id = "adxRibbonButton_2a573ce09c174c6e843980b608992114";
            ExplorerSettingsRibbonButton.Image = 3;
            ExplorerSettingsRibbonButton.ImageList = Images256;
            ExplorerSettingsRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSettingsRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerSearchRibbonMenu
            // 
            ExplorerSearchRibbonMenu.Caption = "Suchen";
            ExplorerSearchRibbonMenu.Controls.Add(ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton);
            ExplorerSearchRibbonMenu.Controls.Add(ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton);
            ExplorerSearchRibbonMenu.Controls.Add(ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton);
            ExplorerSearchRibbonMenu.Controls.Add(ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton);
            ExplorerSearchRibbonMenu.Controls.Add(ExplorerSearchEmailsOfSameConversationRibbonButton);
            ExplorerSearchRibbonMenu.Enabled = false;
            ExplorerSearchRibbonMenu.Id = "adxRibbonMenu_90eec73cb9914dfbae33af52195cd5e3";
            ExplorerSearchRibbonMenu.Image = 5;
            ExplorerSearchRibbonMenu.ImageList = Images256;
            ExplorerSearchRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton
            // 
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Caption = "E-Mails vom selben Absender";
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Id = "adxRibbonButton_3ad0ebb65c584524b5a100c1eea38bcb";
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Image = 6;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.ImageList = Images256;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton
            // 
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Caption = "E-Mails vom selben Absendern (in allen Ordnern)";
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Id = "adxRibbonButton_a878e943ccc8412da9ff109a73e296a5";
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Image = 6;
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.ImageList = Images256;
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton
            // 
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Caption = "E-Mails mit dem gleichen Betreff";
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Id = "adxRibbonButton_03757ffb7c9d49b1be1e17af6e48e6b2";
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Image = 7;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.ImageList = Images256;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton
            // 
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Caption = "E-Mails mit dem gleichen Betreff (in allen Ordnern)";
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Id = "adxRibbonButton_96a3da61e8c64f40bfcf3889f5bf7ef5";
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Image = 7;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.ImageList = Images256;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerHelpRibbonMenu
            // 
            ExplorerHelpRibbonMenu.Caption = "Hilfe";
            ExplorerHelpRibbonMenu.Controls.Add(ExplorerHelpOpenRibbonButton);
            ExplorerHelpRibbonMenu.Controls.Add(ExplorerHelpOpenSupportCenterButton);
            ExplorerHelpRibbonMenu.Controls.Add(ExplorerHelpOpenWebsiteButton);
            ExplorerHelpRibbonMenu.Controls.Add(ExplorerHelpCheckForUpdateButton);
            ExplorerHelpRibbonMenu.Controls.Add(ExplorerHelpAboutRibbonButton);
            ExplorerHelpRibbonMenu.Id = "adxRibbonMenu_1db7b418c53b4e04a2b1cf315862c06a";
            ExplorerHelpRibbonMenu.Image = 4;
            ExplorerHelpRibbonMenu.ImageList = Images256;
            ExplorerHelpRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerHelpOpenRibbonButton
            // 
            ExplorerHelpOpenRibbonButton.Caption = "Hilfe öffnen";
            ExplorerHelpOpenRibbonButton.Id = "adxRibbonButton_c0593054b6204268b9acd0972d32ccbb";
            ExplorerHelpOpenRibbonButton.Image = 4;
            ExplorerHelpOpenRibbonButton.ImageList = Images256;
            ExplorerHelpOpenRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpOpenRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerHelpOpenRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerHelpOpenRibbonButton_OnClick);
            // 
            // ExplorerHelpOpenSupportCenterButton
            // 
            ExplorerHelpOpenSupportCenterButton.Caption = "Supportcenter";
            ExplorerHelpOpenSupportCenterButton.Id = "adxRibbonButton_3e31b4539dc243d7856fdd0f9462db58";
            ExplorerHelpOpenSupportCenterButton.Image = 10;
            ExplorerHelpOpenSupportCenterButton.ImageList = Images256;
            ExplorerHelpOpenSupportCenterButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpOpenSupportCenterButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerHelpOpenSupportCenterButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerHelpOpenSupportCenterButton_OnClick);
            // 
            // ExplorerHelpOpenWebsiteButton
            // 
            ExplorerHelpOpenWebsiteButton.Caption = "Reply Assistant Website";
            ExplorerHelpOpenWebsiteButton.Id = "adxRibbonButton_5eb2db09142746fcaf37b196e8480c4f";
            ExplorerHelpOpenWebsiteButton.Image = 9;
            ExplorerHelpOpenWebsiteButton.ImageList = Images256;
            ExplorerHelpOpenWebsiteButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpOpenWebsiteButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerHelpOpenWebsiteButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerHelpOpenWebsiteButton_OnClick);
            // 
            // ExplorerHelpCheckForUpdateButton
            // 
            ExplorerHelpCheckForUpdateButton.Caption = "Gibt es ein Update?";
            ExplorerHelpCheckForUpdateButton.Id = "adxRibbonButton_dfcbfe0e548d435ebbd9806e3cd75efe";
            ExplorerHelpCheckForUpdateButton.Image = 11;
            ExplorerHelpCheckForUpdateButton.ImageList = Images256;
            ExplorerHelpCheckForUpdateButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpCheckForUpdateButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerHelpCheckForUpdateButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerHelpCheckForUpdateButton_OnClick);
            // 
            // ExplorerHelpAboutRibbonButton
            // 
            ExplorerHelpAboutRibbonButton.Caption = "Über Reply Assistant";
            ExplorerHelpAboutRibbonButton.Id = "adxRibbonButton_dc0e9922262440a996ce08bf4c5df985";
            ExplorerHelpAboutRibbonButton.Image = 8;
            ExplorerHelpAboutRibbonButton.ImageList = Images256;
            ExplorerHelpAboutRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpAboutRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerHelpAboutRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerHelpAboutRibbonButton_OnClick);
            // 
            // ExplorerPurchaseRibbonButton
            // 
            ExplorerPurchaseRibbonButton.Caption = "Jetzt Kaufen";
            ExplorerPurchaseRibbonButton.Id = "adxRibbonButton_c2d177e51f3e4ab193f41675d6a0f29c";
            ExplorerPurchaseRibbonButton.Image = 16;
            ExplorerPurchaseRibbonButton.ImageList = Images256;
            ExplorerPurchaseRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerPurchaseRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerPurchaseRibbonButton.Visible = false;
            ExplorerPurchaseRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerPurchaseRibbonButton_OnClick);
            // 
            // Images32
            // 
            Images32.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("Images32.ImageStream");
            Images32.TransparentColor = System.Drawing.Color.Transparent;
            Images32.Images.SetKeyName(0, "Reply-32.png");
            Images32.Images.SetKeyName(1, "Template-32.png");
            Images32.Images.SetKeyName(2, "BulkMailSend-32.png");
            Images32.Images.SetKeyName(3, "Field-32.png");
            // 
            // OlFormsManager
            // 
            OlFormsManager.Items.Add(MailInspectorFormsCollectionItem);
            OlFormsManager.SetOwner(this);
            // 
            // MailInspectorFormsCollectionItem
            // 
            MailInspectorFormsCollectionItem.FormClassName = "zalnomex.ReplyAssistant.Addin.MailInspectorFormWrapper";
            MailInspectorFormsCollectionItem.InspectorItemTypes = (AddinExpress.OL.ADXOlInspectorItemTypes)512;
            MailInspectorFormsCollectionItem.InspectorLayout = (AddinExpress.OL.ADXOlInspectorLayout)4;
            MailInspectorFormsCollectionItem.RegionBorder = AddinExpress.OL.ADXRegionBorderStyle.None;
            // 
            // OutlookEvents
            // 
            OutlookEvents.Quit += new System.EventHandler(OutlookEvents_Quit);
            OutlookEvents.ExplorerActivate += new ADXOlExplorer_EventHandler(OutlookEvents_ExplorerActivate);
            OutlookEvents.ExplorerClose += new ADXOlExplorer_EventHandler(OutlookEvents_ExplorerClose);
            OutlookEvents.ExplorerSelectionChange += new ADXOlExplorer_EventHandler(OutlookEvents_ExplorerSelectionChange);
            OutlookEvents.ExplorerInlineResponseEx += new ADXOlExplorerInlineResponseEx_EventHandler(OutlookEvents_ExplorerInlineResponseEx);
            OutlookEvents.ExplorerInlineResponseCloseEx += new ADXOlExplorerInlineResponseCloseEx_EventHandler(OutlookEvents_ExplorerInlineResponseCloseEx);
            // 
            // InsertTemplateKeyboardShortcut
            // 
            InsertTemplateKeyboardShortcut.ShortcutText = "Ctrl+SPACE";
            InsertTemplateKeyboardShortcut.SupportedApps = (ADXOfficeHostApp)1028;
            // 
            // ExplorerSearchEmailsOfSameConversationRibbonButton
            // 
            ExplorerSearchEmailsOfSameConversationRibbonButton.Caption = "E-Mails der seleben Unterhaltung";
            ExplorerSearchEmailsOfSameConversationRibbonButton.Id = "adxRibbonButton_65062270ba514785a03387cd468f5e50";
            ExplorerSearchEmailsOfSameConversationRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsOfSameConversationRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // InlineComposeRibbonTab
            // 
            InlineComposeRibbonTab.Context = "Outlook.TabComposeTools";
            InlineComposeRibbonTab.Controls.Add(InlineComposeRibbonGroup);
            InlineComposeRibbonTab.Id = "adxRibbonTab_97f0085a531c449381a5e2d039187fdd";
            InlineComposeRibbonTab.IdMso = "TabMessage";
            InlineComposeRibbonTab.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // InlineComposeRibbonGroup
            // 
            InlineComposeRibbonGroup.Caption = "Reply Assistant";
            InlineComposeRibbonGroup.Controls.Add(InlineComposeRibbonInsertTemplateRibbonMenu);
            InlineComposeRibbonGroup.Controls.Add(InlineComposeRibbonGreetingRibbonMenu);
            InlineComposeRibbonGroup.Controls.Add(InlineComposeRibbonNoteRibbonButton);
            InlineComposeRibbonGroup.Id = "adxRibbonGroup_08db19d35abc4d17872afe5563cfce5e";
            InlineComposeRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            InlineComposeRibbonGroup.InsertBeforeIdMso = "GroupNames";
            InlineComposeRibbonGroup.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // InlineComposeRibbonInsertTemplateRibbonMenu
            // 
            InlineComposeRibbonInsertTemplateRibbonMenu.Caption = "Vorlagen";
            InlineComposeRibbonInsertTemplateRibbonMenu.Dynamic = true;
            InlineComposeRibbonInsertTemplateRibbonMenu.Enabled = false;
            InlineComposeRibbonInsertTemplateRibbonMenu.Id = "adxRibbonMenu_ba2e3aba49e142bb9a09862f11bd3963";
            InlineComposeRibbonInsertTemplateRibbonMenu.Image = 1;
            InlineComposeRibbonInsertTemplateRibbonMenu.ImageList = Images256;
            InlineComposeRibbonInsertTemplateRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            InlineComposeRibbonInsertTemplateRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            InlineComposeRibbonInsertTemplateRibbonMenu.Size = ADXRibbonXControlSize.Large;
            // 
            // InlineComposeRibbonGreetingRibbonMenu
            // 
            InlineComposeRibbonGreetingRibbonMenu.Caption = "Anrede";
            InlineComposeRibbonGreetingRibbonMenu.Dynamic = true;
            InlineComposeRibbonGreetingRibbonMenu.Enabled = false;
            InlineComposeRibbonGreetingRibbonMenu.Id = "adxRibbonMenu_ef9a33f2b4e6400baac8fa9f8891959e";
            InlineComposeRibbonGreetingRibbonMenu.Image = 12;
            InlineComposeRibbonGreetingRibbonMenu.ImageList = Images256;
            InlineComposeRibbonGreetingRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            InlineComposeRibbonGreetingRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // InlineComposeRibbonNoteRibbonButton
            // 
            InlineComposeRibbonNoteRibbonButton.Caption = "Wichtiger Hinweis";
            InlineComposeRibbonNoteRibbonButton.Id = "adxRibbonButton_76f26995a4c24873b78e262a55ec3b6d";
            InlineComposeRibbonNoteRibbonButton.Image = 8;
            InlineComposeRibbonNoteRibbonButton.ImageList = Images256;
            InlineComposeRibbonNoteRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            InlineComposeRibbonNoteRibbonButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // ExplorerCommandBar
            // 
            ExplorerCommandBar.CommandBarName = "Reply Assistant";
            ExplorerCommandBar.CommandBarTag = "07f1a499-a572-49fe-a02a-bd8ea6863070";
            ExplorerCommandBar.Controls.Add(ExplorerReplyWithTemplateCommandBarPopup);
            ExplorerCommandBar.Controls.Add(ExplorerNewMailFromTemplateCommandBarPopup);
            ExplorerCommandBar.Controls.Add(ExplorerSettingsCommandBarButton);
            ExplorerCommandBar.Controls.Add(ExplorerSearchCommandBarPopup);
            ExplorerCommandBar.Controls.Add(ExplorerHelpCommandBarPopup);
            ExplorerCommandBar.Controls.Add(ExplorerPurchaseCommandBarButton);
            ExplorerCommandBar.Temporary = true;
            ExplorerCommandBar.UpdateCounter = 5;
            // 
            // ExplorerReplyWithTemplateCommandBarPopup
            // 
            ExplorerReplyWithTemplateCommandBarPopup.Caption = "Antworten";
            ExplorerReplyWithTemplateCommandBarPopup.ControlTag = "3996d31d-b164-4bec-84da-1cb49442be73";
            ExplorerReplyWithTemplateCommandBarPopup.OlInspectorItemTypes = 0;
            ExplorerReplyWithTemplateCommandBarPopup.Temporary = true;
            ExplorerReplyWithTemplateCommandBarPopup.UpdateCounter = 3;
            // 
            // ExplorerNewMailFromTemplateCommandBarPopup
            // 
            ExplorerNewMailFromTemplateCommandBarPopup.Caption = "Neue E-Mail";
            ExplorerNewMailFromTemplateCommandBarPopup.ControlTag = "f7b4a298-dcb6-48dc-8f2c-54480b4b635f";
            ExplorerNewMailFromTemplateCommandBarPopup.OlInspectorItemTypes = 0;
            ExplorerNewMailFromTemplateCommandBarPopup.Temporary = true;
            ExplorerNewMailFromTemplateCommandBarPopup.UpdateCounter = 3;
            // 
            // ExplorerSettingsCommandBarButton
            // 
            ExplorerSettingsCommandBarButton.Caption = "Einstellungen";
            ExplorerSettingsCommandBarButton.ControlTag = "fac72a54-a035-4c0c-99a6-6a5c9776ade7";
            ExplorerSettingsCommandBarButton.Image = 6;
            ExplorerSettingsCommandBarButton.ImageList = Images16CommandBar;
            ExplorerSettingsCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSettingsCommandBarButton.OlExplorerItemTypes = (AddinExpress.MSO.ADXOlExplorerItemTypes)255;
            ExplorerSettingsCommandBarButton.OlInspectorItemTypes = 0;
            ExplorerSettingsCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerSettingsCommandBarButton.Temporary = true;
            ExplorerSettingsCommandBarButton.UpdateCounter = 29;
            // 
            // Images16CommandBar
            // 
            Images16CommandBar.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("Images16CommandBar.ImageStream");
            Images16CommandBar.TransparentColor = System.Drawing.Color.Black;
            Images16CommandBar.Images.SetKeyName(0, "About-16.png");
            Images16CommandBar.Images.SetKeyName(1, "Contact-16.png");
            Images16CommandBar.Images.SetKeyName(2, "Help-16.png");
            Images16CommandBar.Images.SetKeyName(3, "RSS-16.png");
            Images16CommandBar.Images.SetKeyName(4, "SearchContact-16.png");
            Images16CommandBar.Images.SetKeyName(5, "SearchMail-16.png");
            Images16CommandBar.Images.SetKeyName(6, "Settings-16.png");
            Images16CommandBar.Images.SetKeyName(7, "Web-16.png");
            Images16CommandBar.Images.SetKeyName(8, "ShoppingCart-16.png");
            // 
            // ExplorerSearchCommandBarPopup
            // 
            ExplorerSearchCommandBarPopup.Caption = "Suchen";
            ExplorerSearchCommandBarPopup.Controls.Add(ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton);
            ExplorerSearchCommandBarPopup.Controls.Add(ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton);
            ExplorerSearchCommandBarPopup.Controls.Add(ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton);
            ExplorerSearchCommandBarPopup.Controls.Add(ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton);
            ExplorerSearchCommandBarPopup.ControlTag = "ddea5be9-19c5-4825-804b-ea0c59e67c58";
            ExplorerSearchCommandBarPopup.OlInspectorItemTypes = 0;
            ExplorerSearchCommandBarPopup.Temporary = true;
            ExplorerSearchCommandBarPopup.UpdateCounter = 3;
            // 
            // ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton
            // 
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Caption = "E-Mails vom selben Absender";
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.ControlTag = "b777a7ee-7bc5-4798-b823-45394a53b96b";
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Image = 4;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.ImageList = Images16CommandBar;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Temporary = true;
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.UpdateCounter = 8;
            // 
            // ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton
            // 
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Caption = "E-Mails vom selben Absendern (in allen Ordnern)";
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.ControlTag = "af8e308b-27e1-43ba-b3cb-19f4ad3b7d53";
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Image = 4;
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.ImageList = Images16CommandBar;
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Temporary = true;
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.UpdateCounter = 14;
            // 
            // ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton
            // 
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Caption = "E-Mails mit dem gleichen Betreff";
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.ControlTag = "ba8ea6fc-4ef5-4729-8a9f-29031ca303b8";
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Image = 5;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.ImageList = Images16CommandBar;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Temporary = true;
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.UpdateCounter = 16;
            // 
            // ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton
            // 
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Caption = "E-Mails mit dem gleichen Betreff (in allen Ordnern)";
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.ControlTag = "cdb51150-2998-464e-bf0e-2cad328c364e";
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Image = 5;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.ImageList = Images16CommandBar;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Temporary = true;
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.UpdateCounter = 17;
            // 
            // ExplorerHelpCommandBarPopup
            // 
            ExplorerHelpCommandBarPopup.Caption = "Hilfe";
            ExplorerHelpCommandBarPopup.Controls.Add(ExplorerHelpOpenCommandBarButton);
            ExplorerHelpCommandBarPopup.Controls.Add(ExplorerHelpOpenSupportCenterCommandBarButton);
            ExplorerHelpCommandBarPopup.Controls.Add(ExplorerHelpOpenWebsiteCommandBarButton);
            ExplorerHelpCommandBarPopup.Controls.Add(ExplorerHelpCheckForUpdateCommandBarButton);
            ExplorerHelpCommandBarPopup.Controls.Add(ExplorerHelpAboutCommandBarButton);
            ExplorerHelpCommandBarPopup.ControlTag = "f7cc57a4-771e-4d39-882f-871f8de120ba";
            ExplorerHelpCommandBarPopup.Temporary = true;
            ExplorerHelpCommandBarPopup.UpdateCounter = 3;
            // 
            // ExplorerHelpOpenCommandBarButton
            // 
            ExplorerHelpOpenCommandBarButton.Caption = "Hilfe öffnen";
            ExplorerHelpOpenCommandBarButton.ControlTag = "ef37ade3-a9e3-4573-b5ca-69ca3f5a42ab";
            ExplorerHelpOpenCommandBarButton.Image = 2;
            ExplorerHelpOpenCommandBarButton.ImageList = Images16CommandBar;
            ExplorerHelpOpenCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpOpenCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerHelpOpenCommandBarButton.Temporary = true;
            ExplorerHelpOpenCommandBarButton.UpdateCounter = 12;
            ExplorerHelpOpenCommandBarButton.Click += new ADXClick_EventHandler(ExplorerHelpOpenCommandBarButton_Click);
            // 
            // ExplorerHelpOpenSupportCenterCommandBarButton
            // 
            ExplorerHelpOpenSupportCenterCommandBarButton.Caption = "Supportcenter";
            ExplorerHelpOpenSupportCenterCommandBarButton.ControlTag = "10626bcf-aec3-4d37-96e1-cbc2ebf28160";
            ExplorerHelpOpenSupportCenterCommandBarButton.Image = 1;
            ExplorerHelpOpenSupportCenterCommandBarButton.ImageList = Images16CommandBar;
            ExplorerHelpOpenSupportCenterCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpOpenSupportCenterCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerHelpOpenSupportCenterCommandBarButton.Temporary = true;
            ExplorerHelpOpenSupportCenterCommandBarButton.UpdateCounter = 11;
            ExplorerHelpOpenSupportCenterCommandBarButton.Click += new ADXClick_EventHandler(ExplorerHelpOpenSupportCenterCommandBarButton_Click);
            // 
            // ExplorerHelpOpenWebsiteCommandBarButton
            // 
            ExplorerHelpOpenWebsiteCommandBarButton.Caption = "Reply Assistant Website";
            ExplorerHelpOpenWebsiteCommandBarButton.ControlTag = "15136732-b77b-4560-8489-0d3920794535";
            ExplorerHelpOpenWebsiteCommandBarButton.Image = 7;
            ExplorerHelpOpenWebsiteCommandBarButton.ImageList = Images16CommandBar;
            ExplorerHelpOpenWebsiteCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpOpenWebsiteCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerHelpOpenWebsiteCommandBarButton.Temporary = true;
            ExplorerHelpOpenWebsiteCommandBarButton.UpdateCounter = 10;
            ExplorerHelpOpenWebsiteCommandBarButton.Click += new ADXClick_EventHandler(ExplorerHelpOpenWebsiteCommandBarButton_Click);
            // 
            // ExplorerHelpCheckForUpdateCommandBarButton
            // 
            ExplorerHelpCheckForUpdateCommandBarButton.Caption = "Gibt es ein Update?";
            ExplorerHelpCheckForUpdateCommandBarButton.ControlTag = "e1817939-85e3-4d57-b004-cfabc31b596b";
            ExplorerHelpCheckForUpdateCommandBarButton.Image = 3;
            ExplorerHelpCheckForUpdateCommandBarButton.ImageList = Images16CommandBar;
            ExplorerHelpCheckForUpdateCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpCheckForUpdateCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerHelpCheckForUpdateCommandBarButton.Temporary = true;
            ExplorerHelpCheckForUpdateCommandBarButton.UpdateCounter = 12;
            ExplorerHelpCheckForUpdateCommandBarButton.Click += new ADXClick_EventHandler(ExplorerHelpCheckForUpdateCommandBarButton_Click);
            // 
            // ExplorerHelpAboutCommandBarButton
            // 
            ExplorerHelpAboutCommandBarButton.Caption = "Über Reply Assistant";
            ExplorerHelpAboutCommandBarButton.ControlTag = "e7e90919-09c1-4541-9ce4-0d7ac35459ea";
            ExplorerHelpAboutCommandBarButton.Image = 0;
            ExplorerHelpAboutCommandBarButton.ImageList = Images16CommandBar;
            ExplorerHelpAboutCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerHelpAboutCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerHelpAboutCommandBarButton.Temporary = true;
            ExplorerHelpAboutCommandBarButton.UpdateCounter = 20;
            ExplorerHelpAboutCommandBarButton.Click += new ADXClick_EventHandler(ExplorerHelpAboutCommandBarButton_Click);
            // 
            // ExplorerPurchaseCommandBarButton
            // 
            ExplorerPurchaseCommandBarButton.Caption = "Jetzt Kaufen!";
            ExplorerPurchaseCommandBarButton.ControlTag = "b394967d-52de-4792-b04c-c5ebb4c07e5a";
            ExplorerPurchaseCommandBarButton.Image = 8;
            ExplorerPurchaseCommandBarButton.ImageList = Images16CommandBar;
            ExplorerPurchaseCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerPurchaseCommandBarButton.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            ExplorerPurchaseCommandBarButton.Temporary = true;
            ExplorerPurchaseCommandBarButton.UpdateCounter = 8;
            ExplorerPurchaseCommandBarButton.Visible = false;
            ExplorerPurchaseCommandBarButton.Click += new ADXClick_EventHandler(ExplorerPurchaseCommandBarButton_Click);
            // 
            // MailInspectorRibbonTab
            // 
            MailInspectorRibbonTab.Caption = "Reply Assistant";
            MailInspectorRibbonTab.Controls.Add(MailInspectorBulkSendMailRibbonGroup);
            MailInspectorRibbonTab.Id = "adxRibbonTab_2b7e14f81ad14735a8aa73f16c305156";
            MailInspectorRibbonTab.InsertAfterIdMso = "TabNewMailMessage";
            MailInspectorRibbonTab.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorBulkSendMailRibbonGroup
            // 
            MailInspectorBulkSendMailRibbonGroup.Caption = "Serien-E-Mail-Versand";
            MailInspectorBulkSendMailRibbonGroup.Controls.Add(MailInspectorStartBulkSendMailAssistantRibbonButton);
            MailInspectorBulkSendMailRibbonGroup.Controls.Add(MailInspectorInsertPlaceholdersMenu);
            MailInspectorBulkSendMailRibbonGroup.Controls.Add(MailInspectorBulkSendMailHelpRibbonButton);
            MailInspectorBulkSendMailRibbonGroup.Id = "adxRibbonGroup_6455d66ac213415893306ae9a5454109";
            MailInspectorBulkSendMailRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorBulkSendMailRibbonGroup.InsertBeforeIdMso = "GroupClipboard";
            MailInspectorBulkSendMailRibbonGroup.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorStartBulkSendMailAssistantRibbonButton
            // 
            MailInspectorStartBulkSendMailAssistantRibbonButton.Caption = "Versand-Assistent starten";
            MailInspectorStartBulkSendMailAssistantRibbonButton.Id = "adxRibbonButton_5f14ecf142a44b79aac66ef2e0691ee4";
            MailInspectorStartBulkSendMailAssistantRibbonButton.Image = 20;
            MailInspectorStartBulkSendMailAssistantRibbonButton.ImageList = Images256;
            MailInspectorStartBulkSendMailAssistantRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorStartBulkSendMailAssistantRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            MailInspectorStartBulkSendMailAssistantRibbonButton.Size = ADXRibbonXControlSize.Large;
            // 
            // MailInspectorInsertPlaceholdersMenu
            // 
            MailInspectorInsertPlaceholdersMenu.Caption = "Platzhalter";
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertSalutationRibbonButton);
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertClosingRibbonButton);
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertToFirstnameRibbonButton);
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertToLastnameRibbonButton);
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertToNameRibbonButton);
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertToEmailRibbonButton);
            MailInspectorInsertPlaceholdersMenu.Controls.Add(MailInspectorInsertAdditionalFieldMenu);
            MailInspectorInsertPlaceholdersMenu.Id = "adxRibbonMenu_b183fc4717524c9c9f25500e1aeaf193";
            MailInspectorInsertPlaceholdersMenu.Image = 15;
            MailInspectorInsertPlaceholdersMenu.ImageList = Images256;
            MailInspectorInsertPlaceholdersMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertPlaceholdersMenu.Ribbons = ADXRibbons.msrOutlookMailCompose;
            MailInspectorInsertPlaceholdersMenu.Size = ADXRibbonXControlSize.Large;
            // 
            // MailInspectorInsertSalutationRibbonButton
            // 
            MailInspectorInsertSalutationRibbonButton.Caption = "Anrede";
            MailInspectorInsertSalutationRibbonButton.Id = "adxRibbonButton_a5aae21aab71475a9c8d8d9725aae67e";
            MailInspectorInsertSalutationRibbonButton.Image = 15;
            MailInspectorInsertSalutationRibbonButton.ImageList = Images256;
            MailInspectorInsertSalutationRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertSalutationRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorInsertClosingRibbonButton
            // 
            MailInspectorInsertClosingRibbonButton.Caption = "Gruß";
            MailInspectorInsertClosingRibbonButton.Id = "adxRibbonButton_6a8cfd16c6a14ce7a59e934a96f3367e";
            MailInspectorInsertClosingRibbonButton.Image = 15;
            MailInspectorInsertClosingRibbonButton.ImageList = Images256;
            MailInspectorInsertClosingRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertClosingRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorInsertToFirstnameRibbonButton
            // 
            MailInspectorInsertToFirstnameRibbonButton.Caption = "Empfänger Vorname";
            MailInspectorInsertToFirstnameRibbonButton.Id = "adxRibbonButton_9704520f8ee54d14a38c9e3c87f05448";
            MailInspectorInsertToFirstnameRibbonButton.Image = 15;
            MailInspectorInsertToFirstnameRibbonButton.ImageList = Images256;
            MailInspectorInsertToFirstnameRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertToFirstnameRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorInsertToLastnameRibbonButton
            // 
            MailInspectorInsertToLastnameRibbonButton.Caption = "Empfänger Nachname";
            MailInspectorInsertToLastnameRibbonButton.Id = "adxRibbonButton_b24f574e7d094985817f318e24d9526a";
            MailInspectorInsertToLastnameRibbonButton.Image = 15;
            MailInspectorInsertToLastnameRibbonButton.ImageList = Images256;
            MailInspectorInsertToLastnameRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertToLastnameRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorInsertToNameRibbonButton
            // 
            MailInspectorInsertToNameRibbonButton.Caption = "Empfänger Name";
            MailInspectorInsertToNameRibbonButton.Id = "adxRibbonButton_d9518cef0a4c4a6f8058868dabc56891";
            MailInspectorInsertToNameRibbonButton.Image = 15;
            MailInspectorInsertToNameRibbonButton.ImageList = Images256;
            MailInspectorInsertToNameRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertToNameRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorInsertToEmailRibbonButton
            // 
            MailInspectorInsertToEmailRibbonButton.Caption = "Empfänger E-Mail Adresse";
            MailInspectorInsertToEmailRibbonButton.Id = "adxRibbonButton_3f988616b34d439a88010c8a59c9053a";
            MailInspectorInsertToEmailRibbonButton.Image = 15;
            MailInspectorInsertToEmailRibbonButton.ImageList = Images256;
            MailInspectorInsertToEmailRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertToEmailRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorInsertAdditionalFieldMenu
            // 
            MailInspectorInsertAdditionalFieldMenu.Caption = "Zusatzfelder";
            MailInspectorInsertAdditionalFieldMenu.Dynamic = true;
            MailInspectorInsertAdditionalFieldMenu.Id = "adxRibbonMenu_aa05340d12304325820523a97f49daa0";
            MailInspectorInsertAdditionalFieldMenu.Image = 15;
            MailInspectorInsertAdditionalFieldMenu.ImageList = Images256;
            MailInspectorInsertAdditionalFieldMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorInsertAdditionalFieldMenu.Ribbons = ADXRibbons.msrOutlookMailCompose;
            // 
            // MailInspectorBulkSendMailHelpRibbonButton
            // 
            MailInspectorBulkSendMailHelpRibbonButton.Caption = "Hilfe";
            MailInspectorBulkSendMailHelpRibbonButton.Id = "adxRibbonButton_943c9e9d59a34244b4c3dfeefa3c6fd3";
            MailInspectorBulkSendMailHelpRibbonButton.Image = 4;
            MailInspectorBulkSendMailHelpRibbonButton.ImageList = Images256;
            MailInspectorBulkSendMailHelpRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            MailInspectorBulkSendMailHelpRibbonButton.Ribbons = ADXRibbons.msrOutlookMailCompose;
            MailInspectorBulkSendMailHelpRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(MailInspectorBulkSendMailHelpRibbonButton_OnClick);
            // 
            // ExplorerDebugRibbonMenu
            // 
            ExplorerDebugRibbonMenu.Caption = "Debug";
            ExplorerDebugRibbonMenu.Controls.Add(ExplorerDebugThrowExceptionButton);
            ExplorerDebugRibbonMenu.Id = "adxRibbonMenu_11e4daeb96004b26a7bebd08498e370c";
            ExplorerDebugRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerDebugRibbonMenu.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerDebugRibbonMenu.Visible = false;
            // 
            // ExplorerDebugThrowExceptionButton
            // 
            ExplorerDebugThrowExceptionButton.Caption = "Throw Exception";
            ExplorerDebugThrowExceptionButton.Id = "adxRibbonButton_c8199cc6097c453782e0189be8810004";
            ExplorerDebugThrowExceptionButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            ExplorerDebugThrowExceptionButton.Ribbons = ADXRibbons.msrOutlookExplorer;
            ExplorerDebugThrowExceptionButton.OnClick += new ADXRibbonOnAction_EventHandler(ExplorerDebugThrowExceptionButton_OnClick);
            // 
            // AddinModule
            // 
            AddinName = "Reply Assistant";
            Description = "Contoso Reply Assistant";
            HandleShortcuts = true;
            RegisterForAllUsers = true;
            SupportedApps = ADXOfficeHostApp.ohaOutlook;
            AddinInitialize += new ADXEvents_EventHandler(AddinModule_OnAddinInitialize);
            AddinStartupComplete += new ADXEvents_EventHandler(AddinModule_AddinStartupComplete);
            AddinBeginShutdown += new ADXEvents_EventHandler(AddinModule_AddinBeginShutdown);
            OnError += new ADXError_EventHandler(AddinModule_OnError);
        }

        #endregion

        /// <summary>
        /// Returns the framework's current module cast to this type, or null if that module is not
        /// an AddinModule.
        /// </summary>
        public static AddinModule CurrentInstance
        {
            get
            {
                return ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        /// <summary>
        /// Uses an "as" cast, so it yields null instead of throwing when HostApplication does not
        /// implement _Application. PreInitializeApp instead casts straight to the coclass, which
        /// throws.
        /// </summary>
        public Microsoft.Office.Interop.Outlook._Application OutlookApp
        {
            get
            {
                return HostApplication as _Application;
            }
        }

        /// <summary>
        /// Null until AddinInitialize creates it. Every use is null-checked, so an event arriving
        /// earlier only skips its trace line.
        /// </summary>
        private Logger logger;

        /// <summary>
        /// Visual styles are enabled before any component is created, so Windows Forms UI shown
        /// later picks up themed rendering.
        /// </summary>
        public AddinModule() 
            : base() 
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }

        /// <summary>
        /// Called during COM registration of the assembly. It delegates to Add-in Express, which
        /// writes the keys Office uses to load the add-in.
        /// </summary>
        [global::System.Runtime.InteropServices.ComRegisterFunctionAttribute()]
        public static void AddinRegister(Type t) 
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// COM unregistration counterpart, which delegates to ADXUnregister to remove what
        /// ADXRegister wrote.
        /// </summary>
        [global::System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
        public static void AddinUnregister(Type t) 
        {
            ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// The framework asks for the container that owns the components. It is created on demand
        /// when the field is still null, so the method never returns null.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }
            return components;
        }

        /// <summary>
        /// Only forwards to the base implementation. This is the override point for extra cleanup
        /// when controls are removed.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Replaces the designer's German-only captions with LocString pairs. It must run after the
        /// culture is set, which PreInitializeApp does before calling it, because each assignment
        /// converts LocString to the caption string at that moment.
        /// </summary>
        private void LocalizeAddInUi()
        {
            // Localizes all buttons of the add-in.

            ExplorerNewMailFromTemplateRibbonMenu.Caption = new LocString { De = "Neue E-Mail", En = "New Email" };
            ExplorerReplyWithTemplateRibbonMenu.Caption = new LocString { De = "Antworten", En = "Reply" };
            ExplorerSettingsRibbonButton.Caption = new LocString { De = "Einstellungen", En = "Settings" };
            ExplorerSearchRibbonMenu.Caption = new LocString { De = "Suchen", En = "Search" };
            ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton.Caption = new LocString { De = "E-Mails vom selben Absender", En = "Emails from same Sender" };
            ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton.Caption = new LocString { De = "E-Mails vom selben Absendern (in allen Ordnern)", En = "Emails from same Sender (in all Folders)" };
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton.Caption = new LocString { De = "E-Mails mit dem gleichen Betreff", En = "Emails with same Subject" };
            ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton.Caption = new LocString { De = "E-Mails mit dem gleichen Betreff (in allen Ordnern)", En = "Emails with same Subject (in all Folders)" };            
            // This caption differs from the one set in InitializeComponent; this value is the one
            // users see once localization has run.
            ExplorerSearchEmailsOfSameConversationRibbonButton.Caption = new LocString { De = "E-Mails derselben Unterhaltung", En = "Emails of same Conversation" };
            ExplorerHelpRibbonMenu.Caption = new LocString { De = "Hilfe", En = "Help" };
            ExplorerHelpOpenRibbonButton.Caption = new LocString { De = "Hilfe öffnen", En = "Open Help" };
            ExplorerHelpOpenSupportCenterButton.Caption = new LocString { De = "Supportcenter", En = "Support Center" };
            ExplorerHelpOpenWebsiteButton.Caption = new LocString { De = "Reply Assistant Webseite", En = "Reply Assistant Website" };
            ExplorerHelpCheckForUpdateButton.Caption = new LocString { De = "Gibt es Updates?", En = "Check for Updates" };
            ExplorerHelpAboutRibbonButton.Caption = new LocString { De = "Über Reply Assistant", En = "About Reply Assistant" };
            // Command-bar controls get the same texts as their ribbon counterparts, so both UI
            // types read alike whichever one the host version selects.
            ExplorerNewMailFromTemplateCommandBarPopup.Caption = new LocString { De = "Neue E-Mail", En = "New Email" };
            ExplorerReplyWithTemplateCommandBarPopup.Caption = new LocString { De = "Antworten", En = "Reply" };
            ExplorerSettingsCommandBarButton.Caption = new LocString { De = "Einstellungen", En = "Settings" };
            ExplorerSearchCommandBarPopup.Caption = new LocString { De = "Suchen", En = "Search" };
            ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton.Caption = new LocString { De = "E-Mails vom selben Absender", En = "Emails from same Sender" };
            ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton.Caption = new LocString { De = "E-Mails vom selben Absendern (in allen Ordnern)", En = "Emails from same Sender (in all Folders)" };
            ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton.Caption = new LocString { De = "E-Mails mit dem gleichen Betreff", En = "Emails with same Subject" };
            ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton.Caption = new LocString { De = "E-Mails mit dem gleichen Betreff (in allen Ordnern)", En = "Emails with same Subject (in all Folders)" };            
            ExplorerHelpCommandBarPopup.Caption = new LocString { De = "Hilfe", En = "Help" };
            ExplorerHelpOpenCommandBarButton.Caption = new LocString { De = "Hilfe öffnen", En = "Open Help" };
            ExplorerHelpOpenSupportCenterCommandBarButton.Caption = new LocString { De = "Supportcenter", En = "Support Center" };
            ExplorerHelpOpenWebsiteCommandBarButton.Caption = new LocString { De = "Reply Assistant Webseite", En = "Reply Assistant Website" };
            ExplorerHelpCheckForUpdateCommandBarButton.Caption = new LocString { De = "Gibt es Updates?", En = "Check for Updates" };
            ExplorerHelpAboutCommandBarButton.Caption = new LocString { De = "Über Reply Assistant", En = "About Reply Assistant" };            
            InlineComposeRibbonInsertTemplateRibbonMenu.Caption = new LocString { De = "Vorlagen", En = "Templates" };
            InlineComposeRibbonGreetingRibbonMenu.Caption = new LocString { De = "Anrede", En = "Greeting" };
            InlineComposeRibbonNoteRibbonButton.Caption = new LocString { De = "Wichtiger Hinweis", En = "Important Note" };
            // Group captions are also localized, but the Explorer and inline-compose group
            // captions keep their fixed "Reply Assistant" text.
            MailInspectorBulkSendMailRibbonGroup.Caption = new LocString { De = "Serien-E-Mail-Versand", En = "Mail Merge" };
            MailInspectorBulkSendMailHelpRibbonButton.Caption = new LocString { De = "Hilfe", En = "Help" };
            MailInspectorInsertPlaceholdersMenu.Caption = new LocString { De = "Platzhalter", En = "Placeholders" };
            MailInspectorInsertClosingRibbonButton.Caption = new LocString { De = "Gruß", En = "Closing" };
            MailInspectorInsertSalutationRibbonButton.Caption = new LocString { De = "Anrede", En = "Salutation" };
            MailInspectorInsertToEmailRibbonButton.Caption = new LocString { De = "Empfänger E-Mail Addresse", En = "Recipient Email Address" };
            MailInspectorInsertToFirstnameRibbonButton.Caption = new LocString { De = "Empfänger Vorname", En = "Recipient Firstname" };
            MailInspectorInsertToLastnameRibbonButton.Caption = new LocString { De = "Empfänger Nachname", En = "Recipient Lastname" };
            MailInspectorInsertToNameRibbonButton.Caption = new LocString { De = "Empfänger Name", En = "Recipient Name" };
            MailInspectorInsertAdditionalFieldMenu.Caption = new LocString { De = "Zusatzfelder", En = "Additional Fields" };
            MailInspectorStartBulkSendMailAssistantRibbonButton.Caption = new LocString { De = "Versand-Assistent starten", En = "Start Mail Merge Assistant" };
            ExplorerPurchaseRibbonButton.Caption = new LocString { De = "Jetzt Kaufen!", En = "Buy Now!" };
            ExplorerPurchaseCommandBarButton.Caption = new LocString { De = "Jetzt Kaufen!", En = "Buy Now!" };
            // Purchase buttons start hidden in InitializeComponent. They become visible only here,
            // and unconditionally, once localization has run.
            ExplorerPurchaseRibbonButton.Visible = true;
            ExplorerPurchaseCommandBarButton.Visible = true;
        }

        //
        // Sets up the initial state of the add-in when it is loaded.
        //

        private void AddinModule_OnAddinInitialize(object sender, EventArgs eventArgs)
        {
            // Exception handling is set up first so that failures in later startup steps can be
            // routed through ExceptionHelper.
            ExceptionHelper.Current.Initialize();
            // Logging must be configured before the Logger is constructed on the next line,
            // otherwise the logger would start without its configuration.
            ApplicationManager.InitializeLogging();
            logger = new Logger("AddinModule");            
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "AddinInitialize Event raised.");
            }            
            // Hosts with a major version below 14 get the command-bar UI, and all others get the
            // ribbon. ApplicationManager reads ExplorerUserInterfaceType to know which control set
            // to drive.
            int currentHostMajorVersion = ADXAddinModule.CurrentInstance.HostMajorVersion;
            if (currentHostMajorVersion < 14)
            {
                ApplicationManager.Current.ExplorerUserInterfaceType = rad.ReplyAssistant.Core.UI.ExplorerUserInterfaceType.CommandBar;
            }
            else
            {
                // Turning off UseForRibbon and hiding the bar keeps the legacy toolbar out of
                // ribbon hosts, where the ribbon group already offers the same commands.
                ExplorerCommandBar.UseForRibbon = false;
                ExplorerCommandBar.Visible = false;
                ApplicationManager.Current.ExplorerUserInterfaceType = rad.ReplyAssistant.Core.UI.ExplorerUserInterfaceType.Ribbon;
            }
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "Explorer User Interface Type is {0}.", ApplicationManager.Current.ExplorerUserInterfaceType);
            }
            // Order matters: PreInitializeApp sets the culture, hands controls over and calls
            // ApplicationManager.PreInitialize, and only then does InitializeApp call Initialize.
            PreInitializeApp();
            InitializeApp();
        }

        /// <summary>
        /// Only traces the event; all startup work has already finished in AddinInitialize.
        /// </summary>
        private void AddinModule_AddinStartupComplete(Object sender, EventArgs e)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "AddinStartupComplete Event raised.");
            }

            // Nothing to do.
        }

        /// <summary>
        /// Traces twice, then asks ApplicationManager to shut down.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(Object sender, EventArgs e)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "AddinBeginShutdown Event raised.");                                
            }

            // Beginning Add-in shutdown.
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "Beginning Shutdown...");
            }
            // Runs when Add-in Express begins unloading the add-in; this is where
            // ApplicationManager releases its resources.
            rad.ReplyAssistant.Core.ApplicationManager.Current.Shutdown();
        }

        /// <summary>
        /// Receives exceptions that escape add-in code, including the Debug throw button, and sends
        /// them to ExceptionHelper.
        /// </summary>
        private void AddinModule_OnError(ADXErrorEventArgs e)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "OnError Event raised.");
            }

            System.Exception thrownException = e.ADXError;
            // Add-in Express may wrap the real error in ADXExternalException. When an inner
            // exception is present, it is the one reported; otherwise the outer exception is
            // reported unchanged.
            ADXExternalException externalException = thrownException as ADXExternalException;
            if (externalException != null && externalException.InnerException != null)
            {
                thrownException = externalException.InnerException;
            }

            ExceptionHelper.Current.HandleException(thrownException);
            // Marking the error handled tells Add-in Express it has been dealt with here.
            e.Handled = true;
        }

        private void PreInitializeApp()
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "Pre Initializing App...");
            }

            // Once the flag is set, further calls only trace and return.
            if (this.isAppPreinitialized == true)
            {
                if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
                {
                    logger.Log(NLog.LogLevel.Trace, "App is already pre initialized.");
                }
                return;
            }
            
            // The flag is set before any work, so if a later step throws, another call still
            // returns early instead of retrying.
            this.isAppPreinitialized = true;

            // HostApplication is cast to the coclass here.
            Microsoft.Office.Interop.Outlook.Application outlookApp = (Microsoft.Office.Interop.Outlook.Application)HostApplication;
            // The Office UI language is read from LanguageSettings as a language identifier.
            Microsoft.Office.Core.LanguageSettings languageSettings = outlookApp.LanguageSettings;
            int langID = languageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
            // The LanguageSettings COM object is released right away because only the id is kept.
            // outlookApp itself is not released, since it is stored in ApplicationManager.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(languageSettings);

            // Instatiate a CultureInfo object with Outlook's language code
            CultureInfo culture = CultureInfo.GetCultureInfo(langID);
            // A specific culture is reduced to its neutral parent. For example, a UI language of
            // de-DE becomes de and en-US becomes en; an already neutral culture is kept.
            if (culture.IsNeutralCulture == false)
            {
                culture = culture.Parent;
            }
                    
            LocalizationManager.Current.CurrentCulture = culture;
            ApplicationManager.Current.CurrentCulture = culture;

            // Only a culture named exactly "de" gets German as fallback; every other culture, such
            // as fr derived from fr-FR, falls back to English.
            if (culture.Name == "de")
            {
                ApplicationManager.Current.FallbackCulture = new CultureInfo("de");
                LocalizationManager.Current.FallbackCulture = new CultureInfo("de");
            }
            else
            {
                ApplicationManager.Current.FallbackCulture = new CultureInfo("en");
                LocalizationManager.Current.FallbackCulture = new CultureInfo("en");
            }

            // From here on, ApplicationManager gets direct references to the Outlook application
            // and to the controls it updates. Commands that run before this hand-off find these
            // properties unset.
            ApplicationManager.Current.OutlookApplication = outlookApp;
            ApplicationManager.Current.ExplorerReplWithTemplateRibbonMenu = ExplorerReplyWithTemplateRibbonMenu;
            ApplicationManager.Current.ExplorerNewMailFromTemplateRibbonMenu = ExplorerNewMailFromTemplateRibbonMenu;
            ApplicationManager.Current.ExplorerSettingsRibbonButton = ExplorerSettingsRibbonButton;
            ApplicationManager.Current.MailInspectorFormsCollectionItem = MailInspectorFormsCollectionItem;
            ApplicationManager.Current.InsertTemplateKeyboardShortcut = InsertTemplateKeyboardShortcut;
            ApplicationManager.Current.ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton = ExplorerSearchEmailsFromSameSenderInCurrentFolderRibbonButton;
            ApplicationManager.Current.ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton = ExplorerSearchEmailsFromSameSenderInAllFoldersRibbonButton;
            ApplicationManager.Current.ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton = ExplorerSearchEmailsWithSameSubjectInCurrentFolderRibbonButton;
            ApplicationManager.Current.ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton = ExplorerSearchEmailsWithSameSubjectInAllFoldersRibbonButton;
            ApplicationManager.Current.ExplorerSearchEmailsOfSameConversationRibbonButton = ExplorerSearchEmailsOfSameConversationRibbonButton;
            ApplicationManager.Current.ExplorerSearchRibbonMenu = ExplorerSearchRibbonMenu;
            ApplicationManager.Current.InlineComposeRibbonInsertTemplateRibbonMenu = InlineComposeRibbonInsertTemplateRibbonMenu;
            ApplicationManager.Current.InlineComposeRibbonGreetingRibbonMenu = InlineComposeRibbonGreetingRibbonMenu;
            ApplicationManager.Current.InlineComposeRibbonNoteRibbonButton = InlineComposeRibbonNoteRibbonButton;
            ApplicationManager.Current.ImageList256 = Images256;
            ApplicationManager.Current.ExplorerSearchCommandBarPopup = ExplorerSearchCommandBarPopup;
            ApplicationManager.Current.ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton = ExplorerSearchEmailsFromSameSenderInCurrentFolderCommandBarButton;
            ApplicationManager.Current.ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton = ExplorerSearchEmailsFromSameSenderInAllFoldersCommandBarButton;
            ApplicationManager.Current.ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton = ExplorerSearchEmailsWithSameSubjectInCurrentFolderCommandBarButton;
            ApplicationManager.Current.ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton = ExplorerSearchEmailsWithSameSubjectInAllFoldersCommandBarButton;
            ApplicationManager.Current.ExplorerReplyWithTemplateCommandBarPopup = ExplorerReplyWithTemplateCommandBarPopup;
            ApplicationManager.Current.ExplorerNewMailFromTemplateCommandBarPopup = ExplorerNewMailFromTemplateCommandBarPopup;
            ApplicationManager.Current.ExplorerSettingsCommandBarButton = ExplorerSettingsCommandBarButton;
            // The mail-compose placeholder controls are grouped under MailInspectorRibbonControls
            // instead of being separate properties.
            ApplicationManager.Current.MailInspectorRibbonControls.InsertPlaceholdersMenu = MailInspectorInsertPlaceholdersMenu;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertToFirstnameButton = MailInspectorInsertToFirstnameRibbonButton;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertToLastnameButton = MailInspectorInsertToLastnameRibbonButton;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertToNameButton = MailInspectorInsertToNameRibbonButton;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertToEmailButton = MailInspectorInsertToEmailRibbonButton;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertAdditionalFieldMenu = MailInspectorInsertAdditionalFieldMenu;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertSalutationButton = MailInspectorInsertSalutationRibbonButton;
            ApplicationManager.Current.MailInspectorRibbonControls.InsertClosingButton = MailInspectorInsertClosingRibbonButton;
            ApplicationManager.Current.MailInspectorRibbonControls.StartBulkSendMailAssistantButton = MailInspectorStartBulkSendMailAssistantRibbonButton;
                        
            // Captions are localized only after both managers know the culture.
            LocalizeAddInUi();

            // Core pre-initialization runs after the controls are assigned, so it can already use
            // them.
            ApplicationManager.Current.PreInitialize();
            
            // The setting must equal "true" exactly (ordinal string comparison); any other value,
            // such as "True", leaves the Debug menu hidden.
            if (ApplicationManager.Current.SettingsService.GetSettingValue<string>("Debug") == "true")
            {
                ExplorerDebugRibbonMenu.Visible = true;
            }

            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "App has been pre initialized.");
            }            
        }

        private void InitializeApp()
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "Initializing App...");
            }

            // Once the flag is set, further calls only trace and return.
            if (this.isAppInitialized == true)
            {
                if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
                {
                    logger.Log(NLog.LogLevel.Trace, "App is already initialized.");
                }
                return;
            }
            this.isAppInitialized = true;
            
            // Full core initialization, which relies on PreInitializeApp having run first as
            // AddinModule_OnAddinInitialize ensures.
            rad.ReplyAssistant.Core.ApplicationManager.Current.Initialize();

            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "App has been initialized.");
            }
        }

        private void OutlookEvents_ExplorerActivate(object sender, object explorer)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "ExplorerActivate Event raised.");
            }
            // The explorer arrives as object and is cast with "as", so a non-Explorer value
            // reaches ApplicationManager as null.
            ApplicationManager.Current.OnExplorerActivated(explorer as Microsoft.Office.Interop.Outlook.Explorer);
            // Called on every activation, not just the first, so each explorer window that becomes
            // active passes through the command-bar service setup.
            ApplicationManager.Current.InitializeCommandBarService();
        }

        private void OutlookEvents_ExplorerClose(object sender, object explorer)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "ExplorerClose Event raised.");
            }
            // Tells ApplicationManager which explorer closed; the same "as" cast applies as on
            // activation.
            ApplicationManager.Current.OnExplorerClosed(explorer as Microsoft.Office.Interop.Outlook.Explorer);
        }

        private void OutlookEvents_ExplorerInlineResponseCloseEx(object sender, object sourceObject)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {            
                logger.Log(NLog.LogLevel.Trace, "ExplorerInlineResponseCloseEx Event raised.");
            }
            // Neither the item nor the source object is passed on; ApplicationManager only learns
            // that an inline response closed.
            ApplicationManager.Current.OnInlineResponseClosed();
        }

        private void OutlookEvents_ExplorerInlineResponseEx(object sender, object itemObject, object sourceObject)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {
                logger.Log(NLog.LogLevel.Trace, "ExplorerInlineResponseEx Event raised.");
            }
            // The itemObject and sourceObject arguments are dropped; only the fact that an inline
            // reply opened is reported.
            ApplicationManager.Current.OnInlineResponseOpened();
        }

        private void OutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {            
                logger.Log(NLog.LogLevel.Trace, "ExplorerSelectionChange Event raised.");
            }
            // Fires for every change of the explorer's selection, letting ApplicationManager
            // refresh selection-dependent controls.
            ApplicationManager.Current.OnExplorerSelectionChange(explorer as Microsoft.Office.Interop.Outlook.Explorer);
        }

        private void OutlookEvents_Quit(object sender, EventArgs e)
        {
            if (logger != null && logger.IsEnabled(NLog.LogLevel.Trace))
            {            
                logger.Log(NLog.LogLevel.Trace, "Quit Event raised.");
            }
            // Outlook's quit notification, which comes separately from AddinBeginShutdown; both
            // hand off to ApplicationManager.
            ApplicationManager.Current.OnOutlookExit();
        }

        private void ExplorerHelpAboutCommandBarButton_Click(object sender)
        {
            // ShowDialog is modal, so the command-bar click does not return until the About window
            // closes.
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void ExplorerHelpAboutRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Ribbon twin of the command-bar About handler; both open a new modal AboutWindow each
            // time.
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.ShowDialog();
        }

        private void ExplorerHelpCheckForUpdateButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Update check started by an explicit user request, shared by the ribbon and
            // command-bar buttons.
            ApplicationManager.Current.CheckForUpdateExplicit();
        }

        private void ExplorerHelpCheckForUpdateCommandBarButton_Click(object sender)
        {
            ApplicationManager.Current.CheckForUpdateExplicit();
        }

        private void ExplorerHelpOpenCommandBarButton_Click(object sender)
        {
            // Opens the help with no page argument, unlike the mail-merge help button, which names
            // a page.
            ApplicationManager.Current.OpenHelp();
        }

        private void ExplorerHelpOpenRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ApplicationManager.Current.OpenHelp();
        }

        private void ExplorerHelpOpenSupportCenterButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // The support-center URL is handed to Process.Start, which opens it with the system's
            // registered handler for that address.
            Process.Start(Constants.Url_SupportCenter.ToString());
        }

        private void ExplorerHelpOpenSupportCenterCommandBarButton_Click(object sender)
        {
            Process.Start(Constants.Url_SupportCenter.ToString());
        }

        private void ExplorerHelpOpenWebsiteButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Same pattern as the support-center handler, but with the product website URL.
            Process.Start(Constants.Url_ReplyAssistant.ToString());
        }

        private void ExplorerHelpOpenWebsiteCommandBarButton_Click(object sender)
        {
            Process.Start(Constants.Url_ReplyAssistant.ToString());
        }

        private void ExplorerPurchaseRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Opens the purchase URL; the button is only visible after LocalizeAddInUi has run.
            Process.Start(Constants.Url_Purchase.ToString());
        }

        private void ExplorerPurchaseCommandBarButton_Click(object sender)
        {
            Process.Start(Constants.Url_Purchase.ToString());
        }

        private void MailInspectorBulkSendMailHelpRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Opens help at the "BulkSendMail.htm" page, which belongs to the mail-merge group of
            // the compose tab.
            ApplicationManager.Current.OpenHelp("BulkSendMail.htm");
        }

        private void ExplorerDebugThrowExceptionButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Raises an exception from the hidden Debug menu so that the error path through
            // OnError and ExceptionHelper can be triggered from the UI.
            throw new System.Exception("Test Exception");
        }
    }
}
