/*
 * Builds the Outlook ribbon's dynamic template menus and opens a reply or a new mail when a
 * template button is clicked. Each Update method clears the menu, adds a caption heading and then
 * walks the root template folder. Subfolders become dynamic menus whose contents are built only
 * when opened, through a fresh database context. Root templates that are not standard templates
 * become buttons. The reply menu first lists the templates suggested for the selected mail, and
 * every click enqueues a CreateReplyFromTemplateAction before the mail window is displayed.
 */
namespace rad.ReplyAssistant.Core.UI
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using AddinExpress.MSO;
    using Database;
    using Email;
    using global::Unity;
    using Localization;
    using Tools;
    using rad.ReplyAssistant.Core.Model;
    using Outlook = global::Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The Unity container fills the [Dependency] properties by property injection, so an instance
    /// made with new rather than resolved has all of them null.
    /// </summary>
    public class RibbonService
    {
        [Dependency]
        public ActionQueue ActionQueue { get; set; }

        [Dependency]
        public EmailAnalyzer EmailAnalyzer { get; set; }

        [Dependency]
        public EmailService EmailService { get; set; }

        /// <summary>
        /// This list is shared by every button and menu built here: template buttons start at index
        /// 0 and folder menus at ImageNames.FolderIcon.
        /// </summary>
        [Dependency]
        public ImageList ImageList { get; set; }

        [Dependency]
        public Outlook.Application OutlookApplication { get; set; }

        [Dependency]
        public ISettingsService SettingsService { get; set; }

        /// <summary>
        /// Rebuilds the whole menu on every call because Clear empties it first. The database
        /// context lives only for this call, so folders and templates captured by the created
        /// controls are used after it is disposed.
        /// </summary>
        public void UpdateNewMailFromTemplateRibbonMenu(ADXRibbonCreateMenuEventArgs createMenuEventArgs)
        {
            createMenuEventArgs.Clear();

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var controlButtonMenuText = LocalizationManager.Manager.GetString("tabNewMailFromTemplate");
                // The heading caption is the localized text followed by a colon and a space.
                controlButtonMenuText += ": ";

                createMenuEventArgs.AddControl(
                    CreateMenuHeading(controlButtonMenuText));

                // First throws InvalidOperationException when no folder has a null ParentFolderId,
                // so a root folder must always exist.
                var rootFolder = databaseContext.EmailTemplateFolders.First(x => x.ParentFolderId == null);

                // Folders come before loose templates, and both are sorted by Position.
                // Folders with no template anywhere below them are left out.
                foreach (var templateFolder in rootFolder.EmailTemplateFolders.OrderBy(x => x.Position))
                {
                    if(!HasAnyTemplates(templateFolder))
                        continue;

                    // The new-mail menu's buttons open a new mail, not a reply.
                    createMenuEventArgs.AddControl(
                        CreateControlMenuForTemplateFolder(templateFolder, false));
                }

                // Standard templates are never offered as root buttons. Passing true as the third
                // argument scales every root template icon to 16x16.
                foreach (var template in rootFolder.EmailTemplates.OrderBy(x => x.Position))
                {
                    if (databaseContext.IsStandardTemplate(
                        template.Id))
                        continue;

                    createMenuEventArgs.AddControl(
                       CreateControlButtonForTemplate(template, false, true));
                }
            }
        }

        /// <summary>
        /// Gibt zurück, ob in dieser Vorlagen-Struktur mindestens eine Vorlage enthalten ist.
        /// </summary>
        private bool HasAnyTemplates(EmailTemplateFolder templateFolder)
        {
            // Recurses depth-first and stops at the first subfolder that reports a template. An
            // empty leaf folder returns false. Standard templates count here, although the menus
            // built from the folder skip them.
            return templateFolder.EmailTemplateFolders.Any(y => HasAnyTemplates(y)) ||
                   templateFolder.EmailTemplates.Any();
        }

        /// <summary>
        /// Builds the reply menu for the selected mail: suggested templates open replies, and the
        /// new-mail tree that follows opens new mails.
        /// </summary>
        public void UpdateReplyWithTemplateRibbonMenu(ADXRibbonCreateMenuEventArgs createMenuEventArgs)
        {
            createMenuEventArgs.Clear();

            MailMessage message;
            Outlook.MailItem selectedOutlookMessage = null;

            try
            {
                selectedOutlookMessage = EmailService.GetSelectedMail();

                // With no selected mail the menu stays empty after Clear, and the finally block
                // still runs but has nothing to release.
                if (selectedOutlookMessage == null)
                    return;

                // Copies the Outlook item into a MailMessage, which is then used for language
                // analysis.
                message = _buildMailMessageFromOutlook(selectedOutlookMessage);

                using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
                {
                    // The reply heading and the suggested buttons are added only when at least one
                    // suggestion exists.
                    var suggestedTemplateIds = EmailService.GetSuggestedTemplateIds(selectedOutlookMessage).ToList();
                    if (suggestedTemplateIds.Any())
                    {
                        var controlButtonMenuText = LocalizationManager.Manager.GetString("tabReply");
                        controlButtonMenuText += ": ";

                        createMenuEventArgs.AddControl(
                            CreateMenuHeading(controlButtonMenuText));

                        foreach (var templateId in suggestedTemplateIds)
                        {
                            // First throws if a suggested id has no matching template.
                            var emailTemplate =
                               databaseContext.EmailTemplates.First(x => x.Id == templateId);

                            // AnalyzeEmail runs inside the lambda, so it is called again for each
                            // variant checked. Its Name is compared with each variant's Language
                            // by exact string equality. The result is passed as scaleImage, so
                            // only templates with a matching variant get a 16x16 icon.
                            var controlButtonExistingVariant =
                                emailTemplate.EmailTemplateVariants.Any(
                                    x => x.Language == EmailAnalyzer.AnalyzeEmail(message).Name);

                            createMenuEventArgs.AddControl(
                                CreateControlButtonForTemplate(
                                    emailTemplate,
                                    true,
                                    controlButtonExistingVariant));
                        }
                    }

                    // The new-mail section is always appended, even without suggestions. Its
                    // folders and root templates are built with isReply false, so only the
                    // suggested buttons open replies.
                    var newMailMenuText = LocalizationManager.Manager.GetString("tabNewMailFromTemplate");
                    newMailMenuText += ": ";

                    createMenuEventArgs.AddControl(
                        CreateMenuHeading(newMailMenuText));

                    var rootFolder = databaseContext.EmailTemplateFolders.First(x => x.ParentFolderId == null);

                    foreach (var templateFolder in rootFolder.EmailTemplateFolders.OrderBy(x => x.Position))
                    {
                        if (!HasAnyTemplates(templateFolder))
                            continue;

                        createMenuEventArgs.AddControl(
                           CreateControlMenuForTemplateFolder(templateFolder, false));
                    }

                    foreach (var template in rootFolder.EmailTemplates.OrderBy(x => x.Position))
                    {
                        if (databaseContext.IsStandardTemplate(
                            template.Id))
                            continue;

                        var controlButtonExistingVariant =
                            template.EmailTemplateVariants.Any(
                                x => x.Language == EmailAnalyzer.AnalyzeEmail(message).Name);

                        createMenuEventArgs.AddControl(
                            CreateControlButtonForTemplate(template, false, controlButtonExistingVariant));
                    }
                }
            }
            finally
            {
                // The finally block releases the selected mail on every path, including the early
                // return and exceptions thrown while building the menu.
                if (selectedOutlookMessage != null)
                    Marshal.ReleaseComObject(selectedOutlookMessage);
            }
        }

        private string CreateId()
        {
            // Example: Guid 1b4e28ba-2fa1-11d2-883f-0016d3cca427 becomes
            // r1b4e28ba2fa111d2883f0016d3cca427. Every call yields a new id, so each rebuild
            // creates distinct controls.
            return "r" + Guid.NewGuid().ToString().Replace("-", "");
        }

        private ADXRibbonButton CreateControlButtonForTemplate(
            EmailTemplate template, 
            bool isReply, 
            bool scaleImage)
        {
            // Image index 0 is only the default. The PropertyChanging handler below swaps in the
            // template's own icon file when one is set.
            var button = new ADXRibbonButton
                        {
                            Ribbons = ADXRibbons.msrOutlookMailRead,
                            Caption = template.Title,
                            Id = CreateId(),
                            ImageTransparentColor = Color.Transparent,
                            ShowCaption = true,
                            ImageList = ImageList,
                            Image = 0,
                        };
            // The handler captures the template entity and reads only Icon from it. A blank Icon
            // leaves the default image, while a path to a missing file makes Image.FromFile throw
            // FileNotFoundException.
            button.PropertyChanging += (sender, e) =>
                {
                    if (e.PropertyType == ADXRibbonControlPropertyType.Image)
                    {
                        var fileName = template.Icon;

                        if (!string.IsNullOrWhiteSpace(fileName))
                        {
                            var previewImage = Image.FromFile(fileName);

                            if (scaleImage)
                            {
                                // Draws the loaded image into a new 16x16 bitmap whatever its
                                // original size.
                                previewImage = new Bitmap(previewImage, 16, 16);
                            }

                            e.Value = previewImage;
                        }
                    }
                };

            // isReply is captured when the button is created, so the button's action cannot change
            // when the selection changes later.
            button.OnClick += (sender, control, pressed) =>
                {
                    if (isReply)
                    {
                        OpenEmailTemplateReply(template.Id);
                    }
                    else
                    {
                        OpenNewEmailFromTemplate(template.Id);
                    }
                };

            return button;
        }

        /// <summary>
        /// Dynamic menus get their children from OnCreate when they open. Nested folders recurse
        /// here and pass isReply through unchanged.
        /// </summary>
        private ADXRibbonMenu CreateControlMenuForTemplateFolder(EmailTemplateFolder folder, bool isReply)
        {
            var menu = new ADXRibbonMenu
                       {
                           Ribbons = ADXRibbons.msrOutlookMailRead,
                           Dynamic = true,
                           Caption = folder.Title,
                           Id = CreateId(),
                           ImageTransparentColor = Color.Transparent,
                           ShowCaption = true,
                           ImageList = ImageList,
                           Image = ImageNames.FolderIcon,
                       };

            menu.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyType == ADXRibbonControlPropertyType.Image)
                {
                    var fileName = folder.Icon;

                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        // Folder icons are used at their file size and are never scaled, unlike
                        // template icons.
                        e.Value = Image.FromFile(fileName);
                    }
                }
            };

            menu.OnCreate += (sender, e) =>
            {
                using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
                {
                    // The folder was read by a context that is closed when the menu opens, so its
                    // subfolders and templates are read again through this one.
                    var currentFolder = databaseContext.GetEmailTemplateFolderById(folder.Id);

                    foreach (var childTemplateFolder in currentFolder.EmailTemplateFolders.OrderBy(x => x.Position))
                    {
                        if(!HasAnyTemplates(childTemplateFolder))
                            continue;

                        e.AddControl(
                            CreateControlMenuForTemplateFolder(childTemplateFolder, isReply));
                    }

                    foreach (var template in currentFolder.EmailTemplates.OrderBy(x => x.Position))
                    {
                        if (databaseContext.IsStandardTemplate(
                            template.Id))
                            continue;

                        // Here the variant mark is checked against the current UI culture,
                        // not against the language detected in a selected message.
                        var controlButtonExistingVariant =
                            template.EmailTemplateVariants.Any(x => x.Language == LocalizationManager.Current.CurrentCulture.Name);

                        e.AddControl(
                            CreateControlButtonForTemplate(
                                template,
                                isReply,
                                controlButtonExistingVariant));
                    }
                }
            };

            return menu;
        }

        /// <summary>
        /// Headings are captioned separators. Unlike the buttons and menus, which target only the
        /// mail-read ribbon, they also target the explorer ribbon.
        /// </summary>
        private ADXRibbonMenuSeparator CreateMenuHeading(string caption)
        {
            var heading = new ADXRibbonMenuSeparator();
            heading.Id = CreateId();
            heading.Caption = caption;
            heading.Ribbons = ADXRibbons.msrOutlookExplorer | ADXRibbons.msrOutlookMailRead;
            return heading;
        }

        /// <summary>
        /// Replies to the first selected item, since Outlook's Selection collection is 1-based.
        /// Anything that is not a MailItem, such as an empty selection or another item type, does
        /// nothing.
        /// </summary>
        private void OpenEmailTemplateReply(long id)
        {
            Outlook.Explorer explorer = null;

            Outlook.Selection selection = null;

            Outlook.MailItem mailItem = null;
            Outlook.MailItem reply = null;

            try
            {
                // Get the active Outlook window, the Explorer object.
                explorer = OutlookApplication.ActiveExplorer();

                if (explorer != null)
                {
                    selection = explorer.Selection;

                    if (selection.Count > 0)
                    {
                        mailItem = selection[1] as Outlook.MailItem;

                        if (mailItem != null)
                        {
                            // The action is enqueued before the reply is created and displayed.
                            ActionQueue.Enqueue(new CreateReplyFromTemplateAction(id));

                            reply = mailItem.Reply();
                            // The subject cleanup runs only when the RemoveRedundantReplyPrefixes
                            // setting is true.
                            if (SettingsService.GetSettingValue<bool>("RemoveRedundantReplyPrefixes"))
                                reply.Subject = EmailService.RemoveRedundantReplyPrefixesFromSubject(reply.Subject);

                            reply.Display(Missing.Value);

                            // The original mail is marked read only after the reply window is
                            // shown.
                            mailItem.UnRead = false;
                        }
                    }
                }
            }
            finally
            {
                // Every COM object obtained is released, and a null check skips any object that
                // was never reached when the method returned early.
                if (reply != null)
                    Marshal.ReleaseComObject(reply);

                if (selection != null)
                    Marshal.ReleaseComObject(selection);

                if (mailItem != null)
                    Marshal.ReleaseComObject(mailItem);

                if (explorer != null)
                    Marshal.ReleaseComObject(explorer);
            }
        }

        // neue Mail erstellen
        private void OpenNewEmailFromTemplate(long id)
        {
            // Creates a blank mail item. The same CreateReplyFromTemplateAction type is queued as
            // for replies, before Display is called.
            Outlook.MailItem mailItem = null;

            try
            {
                mailItem = OutlookApplication.CreateItem(Outlook.OlItemType.olMailItem) as Outlook.MailItem;
                if (mailItem != null)
                {
                    ActionQueue.Enqueue(new CreateReplyFromTemplateAction(id));

                    mailItem.Display(Missing.Value);
                }
            }
            finally
            {
                if (mailItem != null)
                    Marshal.ReleaseComObject(mailItem);
            }
        }

        /// <summary>
        /// Copies subject, body, sender and received time. Recipients are computed from the partly
        /// filled MailMessage rather than read from Outlook, so the other fields must be set before
        /// GetRecipients is called.
        /// </summary>
        private MailMessage _buildMailMessageFromOutlook(Outlook.MailItem selectedOutlookMessage)
        {
            var mailMessage = new MailMessage();
            mailMessage.Subject = selectedOutlookMessage.Subject;
            mailMessage.Body = selectedOutlookMessage.Body;
            mailMessage.FromEmailAddress = selectedOutlookMessage.SenderEmailAddress;
            mailMessage.FromName = selectedOutlookMessage.SenderName;
            mailMessage.ReceivedDate = selectedOutlookMessage.ReceivedTime;
            mailMessage.Recipients = EmailAnalyzer.GetRecipients(mailMessage);

            return mailMessage;
        }
    }
}
