/*
 * Builds two Outlook explorer popup menus from the template folder tree in the database: one
 * replies to the selected mail with a template, the other opens a new mail from a template.
 * LoadIcons fills a shared ImageList and a path-to-index map, and the buttons then look up their
 * icon in that map, so icons are always loaded before the menus are rebuilt. Initialize runs once
 * and subscribes to the static DatabaseContext.EntitiesChanged event. After that, menus are
 * rebuilt on explorer activation, when a popup is handed over, or when templates change. A click
 * queues a CreateReplyFromTemplateAction and opens the mail window, and the Outlook COM objects it
 * took are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Unity;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;
using MailMessage = rad.ReplyAssistant.Core.Model.MailMessage;

namespace rad.ReplyAssistant.Core.UI
{
    public class CommandBarService : IDisposable
    {
        /// <summary>
        /// Holds the icons for all buttons. LoadIcons clears and refills it together with _iconMap,
        /// so the stored indices stay in step with the order of the images.
        /// </summary>
        private readonly ImageList _iconImageList = new ImageList();
        /// <summary>
        /// Maps an icon file path to its index in _iconImageList. Each path appears once because
        /// LoadIcons deduplicates the paths first.
        /// </summary>
        private readonly Dictionary<string, int> _iconMap = new Dictionary<string, int>();
        /// <summary>
        /// Set on the first Initialize so that the event subscription happens only once and later
        /// calls only rebuild.
        /// </summary>
        private bool _initialized;

        public CommandBarService()
        {
            // A 32-bit depth keeps each icon's alpha channel.
            _iconImageList.ColorDepth = ColorDepth.Depth32Bit;
            _iconImageList.TransparentColor = Color.Transparent;
        }

        /// <summary>
        /// Filled by Unity property injection. The click handlers rely on these services; the menu
        /// building does not.
        /// </summary>
        [Dependency]
        public EmailService EmailService { get; set; }

        [Dependency]
        public EmailAnalyzer EmailAnalyzer { get; set; }

        [Dependency]
        public Application OutlookApplication { get; set; }

        [Dependency]
        public ActionQueue ActionQueue { get; set; }

        [Dependency]
        public ISettingsService SettingsService { get; set; }

        /// <summary>
        /// Must be assigned before Initialize or any rebuild, because the rebuild methods call
        /// Controls.Clear on it without a null check.
        /// </summary>
        public ADXCommandBarPopup ExplorerReplyWithTemplateCommandBarPopup { get; set; }
        public ADXCommandBarPopup ExplorerNewMailFromTemplateCommandBarPopup { get; set; }

        public void Initialize()
        {
            if (_initialized) return;
            _initialized = true;

            LoadIcons();
            InitializeExplorerReplyWithTemplateCommandBarPopup();
            InitializeExplorerNewMailFromTemplateCommandBarPopup();

            // The static event keeps a reference to this service until Dispose removes the
            // handler.
            DatabaseContext.EntitiesChanged += EntitiesChanged;
        }

        /// <summary>
        /// Called on every explorer activation: the first call initializes the service, later
        /// calls rebuild the icons and both popups, since the command bar controls belong to each
        /// explorer window.
        /// </summary>
        public void ResetAllStandardItems()
        {
            if (!_initialized)
            {
                Initialize();
                return;
            }

            LoadIcons();
            InitializeExplorerReplyWithTemplateCommandBarPopup();
            InitializeExplorerNewMailFromTemplateCommandBarPopup();
        }

        /// <summary>
        /// Takes the popup the reply buttons go into. Once the service is initialized, the
        /// buttons are rebuilt in it at once; before that, Initialize builds them.
        /// </summary>
        public void RefreshReplyWithTemplatePopup(ADXCommandBarPopup popup)
        {
            ExplorerReplyWithTemplateCommandBarPopup = popup;

            if (_initialized)
            {
                InitializeExplorerReplyWithTemplateCommandBarPopup();
            }
        }

        /// <summary>
        /// Works like RefreshReplyWithTemplatePopup, but for the new-mail popup.
        /// </summary>
        public void RefreshNewMailFromTemplatePopup(ADXCommandBarPopup popup)
        {
            ExplorerNewMailFromTemplateCommandBarPopup = popup;

            if (_initialized)
            {
                InitializeExplorerNewMailFromTemplateCommandBarPopup();
            }
        }

        /// <summary>
        /// Rebuilds only if the batch contains a folder, template or variant. For example, a batch
        /// holding only unrelated entities changes nothing.
        /// </summary>
        private void EntitiesChanged(object sender, EntitiesChangedEventArgs e)
        {
            var anyRelevantChanges = e.Changes.Any(o => o.Entity is EmailTemplateFolder || o.Entity is EmailTemplate || o.Entity is EmailTemplateVariant);

            if (anyRelevantChanges)
            {
                LoadIcons();
                InitializeExplorerReplyWithTemplateCommandBarPopup();
                InitializeExplorerNewMailFromTemplateCommandBarPopup();
            }
        }

        private void LoadIcons()
        {
            _iconImageList.Images.Clear();
            _iconMap.Clear();

            // A near-white colour with alpha 234. It is treated as background in addition to fully
            // transparent pixels.
            var transparentColor = Color.FromArgb(234, 255, 255, 255);

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // Duplicates are removed in memory before the loop, so each file is read once and
                // _iconMap.Add never meets a duplicate key.
                var iconFilePaths = databaseContext.EmailTemplates.Select(o => o.Icon).ToList().Distinct().ToList();
                var indexCounter = 0;

                foreach (var iconFilePath in iconFilePaths)
                {
                    // A template need not have an icon (the column is nullable); it gets none.
                    if (string.IsNullOrEmpty(iconFilePath)) continue;

                    // Image.FromFile throws if the file is missing or is not a readable image.
                    var img = (Bitmap)Image.FromFile(iconFilePath);

                    // Repaints background pixels in Color.Green, which the buttons declare as
                    // their ImageTransparentColor. A pixel (0,0,0,0) or (234,255,255,255) becomes
                    // green; an opaque red pixel is kept.
                    for (var x = 0; x < img.Width; x++)
                    {
                        for (var y = 0; y < img.Height; y++)
                        {
                            var pixel = img.GetPixel(x, y);

                            if (pixel.A != 0 && pixel != transparentColor) continue;

                            img.SetPixel(x, y, Color.Green);
                        }
                    }

                    _iconImageList.Images.Add(img);
                    // The index advances only for images that were actually added, so skipped
                    // empty paths leave no gaps. For example, the paths [a, null, b] map to a→0
                    // and b→1.
                    _iconMap.Add(iconFilePath, indexCounter);

                    indexCounter += 1;
                }
            }
        }

        /// <summary>
        /// Fills the reply popup with top-level folders that hold templates somewhere below them,
        /// then the root's own templates, each group ordered by Position; standard templates are
        /// left out.
        /// </summary>
        private void InitializeExplorerReplyWithTemplateCommandBarPopup()
        {
            ExplorerReplyWithTemplateCommandBarPopup.Controls.Clear();

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // The root is the folder without a parent. First throws if no such folder exists.
                var rootFolder = databaseContext.EmailTemplateFolders.First(o => o.ParentFolderId == null);

                // HasAnyTemplates counts every template, including the standard templates that the
                // button loops skip.
                foreach (var folder in rootFolder.EmailTemplateFolders.OrderBy(o => o.Position))
                {
                    if (HasAnyTemplates(folder))
                    {
                        CreateExplorerCommandBarButtonsForEmailTemplateFolder(ExplorerReplyWithTemplateCommandBarPopup.Controls, folder, true);
                    }
                }

                foreach (var template in rootFolder.EmailTemplates.OrderBy(o => o.Position))
                {
                    if (databaseContext.IsStandardTemplate(template.Id)) continue;

                    CreateExplorerCommandBarButtonForEmailTemplate(ExplorerReplyWithTemplateCommandBarPopup.Controls, template, true);
                }
            }
        }

        /// <summary>
        /// Has the same structure as the reply popup, but passes isReply false so that clicks
        /// create new mails.
        /// </summary>
        private void InitializeExplorerNewMailFromTemplateCommandBarPopup()
        {
            ExplorerNewMailFromTemplateCommandBarPopup.Controls.Clear();

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var rootFolder = databaseContext.EmailTemplateFolders.First(o => o.ParentFolderId == null);

                foreach (var folder in rootFolder.EmailTemplateFolders.OrderBy(o => o.Position))
                {
                    if (HasAnyTemplates(folder))
                    {
                        CreateExplorerCommandBarButtonsForEmailTemplateFolder(ExplorerNewMailFromTemplateCommandBarPopup.Controls, folder, false);
                    }
                }

                foreach (var template in rootFolder.EmailTemplates.OrderBy(o => o.Position))
                {
                    if (databaseContext.IsStandardTemplate(template.Id)) continue;

                    CreateExplorerCommandBarButtonForEmailTemplate(ExplorerNewMailFromTemplateCommandBarPopup.Controls, template, false);
                }
            }
        }

        /// <summary>
        /// Adds a submenu for the folder and fills it recursively: first its subfolders, then its
        /// templates, both ordered by Position. isReply is passed down, so the whole subtree acts
        /// the same way.
        /// </summary>
        private void CreateExplorerCommandBarButtonsForEmailTemplateFolder(ADXBaseControlCollection controls, EmailTemplateFolder folder, bool isReply)
        {
            var item = (ADXCommandBarPopup)controls.Add(typeof(ADXCommandBarPopup), GenerateControlTag(), -1, -1, false);
            item.Caption = folder.Title;
            item.ControlTag = GenerateControlTag();
            item.Temporary = false;
            item.Visible = true;

            using (var databaseContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // Children are read with fresh queries on this context instead of through the
                // folder's navigation collections.
                var subFolders = databaseContext.EmailTemplateFolders.Where(o => o.ParentFolderId == folder.Id).OrderBy(o => o.Position).ToList();
                var templates = databaseContext.EmailTemplates.Where(o => o.FolderId == folder.Id).OrderBy(o => o.Position).ToList();

                // Iteration über subfolders und Rekursion
                foreach (var subFolder in subFolders)
                {
                    if (HasAnyTemplates(subFolder))
                    {
                        CreateExplorerCommandBarButtonsForEmailTemplateFolder(item.Controls, subFolder, isReply);
                    }
                }

                foreach (var template in templates)
                {
                    if (databaseContext.IsStandardTemplate(template.Id)) continue;

                    CreateExplorerCommandBarButtonForEmailTemplate(item.Controls, template, isReply);
                }
            }
        }

        /// <summary>
        /// Creates one button with caption, icon and template id. Its click chooses between
        /// replying and creating a new mail from the captured isReply.
        /// </summary>
        private ADXCommandBarButton CreateExplorerCommandBarButtonForEmailTemplate(ADXBaseControlCollection controls, EmailTemplate template, bool isReply)
        {
            var item = (ADXCommandBarButton)controls.Add(typeof(ADXCommandBarButton), GenerateControlTag(), -1, -1, false);
            item.Caption = template.Title;
            item.ControlTag = GenerateControlTag();
            item.ImageTransparentColor = Color.Green;
            item.ImageList = _iconImageList;
            // Throws if the template's icon path was not loaded by LoadIcons, which is why icons
            // are loaded before the menus are built. A template without an icon keeps none (-1).
            if (!string.IsNullOrEmpty(template.Icon)) item.Image = _iconMap[template.Icon];
            item.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            item.Temporary = false;
            item.Visible = true;
            // Keeps the template id as a string on the control.
            item.Tag = template.Id.ToString();

            // The handler captures the template and isReply; only template.Id is read after the
            // database context is gone.
            item.Click += delegate
            {
                if (isReply)
                {
                    ReplyWithTemplate(template.Id);
                }
                else
                {
                    CreateEmailFromTemplate(template.Id);
                }
            };

            return item;
        }

        /// <summary>
        /// Produces "control_" followed by 32 hexadecimal digits, because the dashes are removed
        /// from the GUID's default format. Each call yields a new tag.
        /// </summary>
        private string GenerateControlTag()
        {
            return String.Format("control_{0}", Guid.NewGuid().ToString().Replace("-", ""));
        }

        /// <summary>
        /// Copies the sender, subject, body and received time from the Outlook item into a resolved
        /// MailMessage. The message id is derived last, from the already filled message.
        /// </summary>
        private MailMessage CreateMailMessage(MailItem outlookMailItem)
        {
            var mailMessage = DependencyManager.Container.Resolve<MailMessage>();

            mailMessage.Subject = outlookMailItem.Subject;
            mailMessage.Body = outlookMailItem.Body;
            mailMessage.FromEmailAddress = outlookMailItem.SenderEmailAddress;
            mailMessage.FromName = outlookMailItem.SenderName;
            mailMessage.ReceivedDate = outlookMailItem.ReceivedTime;
            // Must come after the other assignments, since it reads the populated message.
            mailMessage.MessageId = EmailAnalyzer.GetMessageIdFromMailMessage(mailMessage);

            return mailMessage;
        }

        /// <summary>
        /// Queues the template action before Display, so the action is already waiting when the new
        /// mail window opens.
        /// </summary>
        private void CreateEmailFromTemplate(long emailTemplateId)
        {
            MailItem newMailItem = null;

            try
            {
                // The cast yields null if Outlook returns anything other than a MailItem; then
                // nothing is queued or shown.
                newMailItem = this.OutlookApplication.CreateItem(OlItemType.olMailItem) as MailItem;

                if (newMailItem != null)
                {
                    ActionQueue.Enqueue(new CreateReplyFromTemplateAction(emailTemplateId));
                    newMailItem.Display();
                }

            }
            finally
            {
                if (newMailItem != null)
                {
                    // Releases the COM reference even if Display throws.
                    Marshal.ReleaseComObject(newMailItem);
                }
            }
        }

        /// <summary>
        /// Acts only on the first selected item, and only if it is a MailItem. No explorer, an
        /// empty selection or a non-mail item ends without any action.
        /// </summary>
        private void ReplyWithTemplate(long emailTemplateId)
        {
            Explorer explorer = null;
            Selection selection = null;
            MailItem originalMailItem = null;
            MailItem replyMailItem = null;

            try
            {
                explorer = OutlookApplication.ActiveExplorer();

                if (explorer != null)
                {
                    selection = explorer.Selection;

                    if (selection.Count > 0)
                    {
                        // Outlook collections are 1-based, so index 1 is the first selected item.
                        originalMailItem = selection[1] as MailItem;

                        if (originalMailItem != null)
                        {
                            ActionQueue.Enqueue(new CreateReplyFromTemplateAction(emailTemplateId));
                            replyMailItem = originalMailItem.Reply();
                            // Optionally cleans repeated reply prefixes from the subject,
                            // depending on a stored setting.
                            if (SettingsService.GetSettingValue<bool>("RemoveRedundantReplyPrefixes"))
                            {
                                replyMailItem.Subject = EmailService.RemoveRedundantReplyPrefixesFromSubject(replyMailItem.Subject);
                            }
                            replyMailItem.Display();
                            // Marks the original as read after the reply window is shown.
                            originalMailItem.UnRead = false;
                        }
                    }
                }
            }
            finally
            {
                // Releases each COM object that was obtained, from the newest back to the
                // explorer; null references are skipped.
                if (replyMailItem != null)
                {
                    Marshal.ReleaseComObject(replyMailItem);
                }

                if (selection != null)
                {
                    Marshal.ReleaseComObject(selection);
                }

                if (originalMailItem != null)
                {
                    Marshal.ReleaseComObject(originalMailItem);
                }

                if (explorer != null)
                {
                    Marshal.ReleaseComObject(explorer);
                }
            }
        }

        /// <summary>
        /// True if this folder or any descendant has at least one template. For example, a folder
        /// whose only subfolder holds one template yields true, and an empty leaf yields false.
        /// </summary>
        private bool HasAnyTemplates(EmailTemplateFolder folder)
        {
            return folder.EmailTemplates.Any() || folder.EmailTemplateFolders.Any(HasAnyTemplates);
        }

        /// <summary>
        /// Detaching from the static event stops the rebuilds and lets the database event drop its
        /// reference to this service.
        /// </summary>
        public void Dispose()
        {
            DatabaseContext.EntitiesChanged -= EntitiesChanged;
        }
    }
}
