/*
 * Connects Outlook and Word interop with the add-in's contact database and templates. It builds an
 * EmailTemplateModel from a received message, preferring a stored contact over the names and
 * greeting form that EmailAnalyzer detects, and renders salutations and closings through
 * GreetingHelper and TemplateService. Other members read Outlook state (selection, active
 * inspector, folders, attachments, conversation index) or edit a mail body, where each Inspector
 * overload takes the inspector's Word editor and hands it to the Document overload of the same
 * name. COM objects taken along the way are released in finally blocks, while mail items handed
 * back stay the caller's to release. Collaborators are injected by Unity, and a database context
 * is resolved and disposed per lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Unity;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using MsApplication = Microsoft.Office.Interop.Outlook.Application;

namespace rad.ReplyAssistant.Core.Email
{

    public partial class EmailService
    {

        #region /* ------ CONSTANTS AND STATIC FIELDS AND PROPERTIES -------------------------- */

        /// <summary>
        /// One logger shared by all instances, named after the type's full name; each warning is
        /// only built when the Warn level is enabled.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetLogger(typeof(EmailService).FullName);

        #endregion
        #region /* ------ PRIVATE FIELDS AND PROPERTIES --------------------------------------- */

        /// <summary>
        /// RemoveRedundantReplyPrefixesFromSubject checks these in order, and its FirstOrDefault
        /// strips the first entry the subject starts with, so the order decides which prefix is
        /// taken when several fit. Forms with a space before the colon and with a full-width colon
        /// are separate entries because matching compares the text as written.
        /// </summary>
        private readonly string[] _replyPrefixes = new[]
            {
                // RA v1 Prefixes
                "Antw.:", 
                "A.", 
                // Others
                "RE:",
                "RE :", 
                "AW:",
                "AW :", 
                "FW:",
                "FW :", 
                "FWD:",
                "FWD :",
                "Betr.:",
                "不信任 :",
                "轉寄郵件 :",
                "Betrifft:", 
                "回复 :", 
                "回复：", 
                "转发 :", 
                "转发：" 
            };

        private readonly Regex _emailAddressRegEx = new Regex("^[_A-Za-z0-9+-]+(\\.[_A-Za-z0-9+-]+)*@[A-Za-z0-9-]+(\\.[A-Za-z0-9-]+)*(\\.[A-Za-z]{2,})$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        #endregion
        #region /* ------ PUBLIC PROPERTIES --------------------------------------------------- */

        /// <summary>
        /// Unity fills these by property injection when the service is built through the container;
        /// an instance created with new has them null.
        /// </summary>
        [Dependency]
        public ClipboardHelper ClipboardHelper { get; set; }

        [Dependency]
        public EmailAnalyzer EmailAnalyzer { get; set; }

        [Dependency]
        public MailItemTracker MailItemTracker { get; set; }

        /// <summary>
        /// Interop root used for the session, the active explorer and the active inspector.
        /// </summary>
        [Dependency]
        public MsApplication OutlookApplication { get; set; }

        [Dependency]
        public GreetingHelper GreetingHelper { get; set; }

        [Dependency]
        public TemplateService TemplateService { get; set; }

        [Dependency]
        public NameHelper NameHelper { get; set; }

        #endregion
        #region /* ------ CONSTRUCTION AND DESTRUCTION ---------------------------------------- */

        #endregion
        #region /* ------ PUBLIC FUNCTIONS --------------------------------------------------- */

        /// <summary>
        /// IsMatch throws ArgumentNullException on null, so callers must pass a string; an empty
        /// string fails the pattern and gives false.
        /// </summary>
        public bool IsValidEmailAddress(string emailAddress)
        {
            return _emailAddressRegEx.IsMatch(emailAddress);
        }

        public bool ContainsDocumentText(Microsoft.Office.Interop.Word.Document document, string text)
        {
            Microsoft.Office.Interop.Word.Range documentRange = null;
            string documentText = null;

            try
            {
                // Content yields a new Range COM object, which the finally releases; the document
                // itself stays the caller's and is not released here. An empty search text is
                // found in any document, because Contains("") is true.
                documentRange = document.Content;
                documentText = documentRange.Text.Replace('\v', '\r');
                // string.Contains is ordinal and case-sensitive. Word ends a paragraph with \r and a
                // line with \v; the text's line breaks (\r\n or \n) are made alike.
                return documentText.Contains(text.Replace("\r\n", "\r").Replace('\n', '\r'));
            }
            finally
            {
                if (documentRange != null)
                {
                    Marshal.ReleaseComObject(documentRange);
                }
            }
        }

        /// <summary>
        /// A stored contact for the address wins. Next comes the gender the name helper gives for a
        /// first name it recognizes, and anything else gives Unknown. An empty address skips the
        /// database, because GetContactInfo returns null for it.
        /// </summary>
        public Gender GetRecipientGender(string recipientMailAddress, string recipientFirstname)
        {
            var contactInfo = GetContactInfo(recipientMailAddress);

            if (contactInfo != null)
            {
                return contactInfo.GenderAsEnum;
            }

            if (NameHelper.IsFirstname(recipientFirstname))
            {
                return NameHelper.GetGender(recipientFirstname);
            }

            return Gender.Unknown;
        }

        /// <summary>
        /// Always returns a model; a null mailMessage yields a placeholder that still lets
        /// greetings render without a real mail. The greetingForm argument overrides the stored or
        /// detected form only when it has a value other than the enum's default. Null or default
        /// leaves the choice to the contact or to EmailAnalyzer.
        /// </summary>
        public EmailTemplateModel CreateEmailTemplateModel(
            MailMessage mailMessage, 
            bool createSalutationAndClosing = true, 
            bool detectNameInBody = true, 
            GreetingForm? greetingForm = null)
        {
            var emailTemplateModel = new EmailTemplateModel();

            if (mailMessage != null)
            {
                emailTemplateModel.MailBody = mailMessage.Body;
                emailTemplateModel.MailSubject = mailMessage.Subject;
                emailTemplateModel.ReceivedDate = mailMessage.ReceivedDate;
                emailTemplateModel.MailReceiverAddress = mailMessage.FromEmailAddress;
                // A language chosen for the message wins over the detected one.
                emailTemplateModel.CultureId = mailMessage.Culture ?? EmailAnalyzer.AnalyzeEmail(mailMessage);

                // A known contact supplies names, gender, greeting form and its own salutation and
                // closing. The receiver address becomes the stored one, which GetContactInfo found
                // by lowercase comparison.
                var contactInfo = string.IsNullOrEmpty(mailMessage.FromEmailAddress) ? null : GetContactInfo(mailMessage.FromEmailAddress);
                if (contactInfo != null)
                {
                    emailTemplateModel.IsNameKnown = true;
                    emailTemplateModel.Firstname = contactInfo.Firstname;
                    emailTemplateModel.Lastname = contactInfo.Lastname;
                    emailTemplateModel.Fullname = contactInfo.Fullname;
                    emailTemplateModel.Gender = contactInfo.GenderAsEnum;
                    emailTemplateModel.MailReceiverAddress = contactInfo.EmailAddress;
                    emailTemplateModel.GreetingForm = greetingForm.HasValue && greetingForm.Value != default(GreetingForm) ? greetingForm.Value : contactInfo.GreetingFormAsEnum;
                    emailTemplateModel.Salutation = contactInfo.Salutation;
                    emailTemplateModel.Closing = contactInfo.Closing;
                    emailTemplateModel.IsContactKnown = true;
                }
                else
                {
                    // Without a contact, names come from the body when detection is requested and
                    // succeeds; otherwise IsNameKnown stays false, and the greeting template
                    // lookup later receives that. The greeting form is still set on this path,
                    // from the argument or detected from the message.
                    var toName = EmailAnalyzer.DetectToNameInBody(mailMessage, detectNameInBody);
                    if (toName != null)
                    {
                        emailTemplateModel.IsNameKnown = true;

                        emailTemplateModel.Firstname = toName.Firstname;
                        emailTemplateModel.Lastname = toName.Lastname;
                        emailTemplateModel.Fullname = toName.Fullname;
                        emailTemplateModel.Gender = toName.Gender;
                        emailTemplateModel.MailReceiverAddress = mailMessage.FromEmailAddress;
                    }

                    emailTemplateModel.GreetingForm = greetingForm.HasValue && greetingForm.Value != default(GreetingForm) ? greetingForm.Value : EmailAnalyzer.DetectFormOfGreeting(mailMessage);
                }
            }
            else
            {
                // Prepare dummy model
                emailTemplateModel.ReceivedDate = DateTime.Now.Date;
            }

            // This runs after the fields are filled because the templates render from this model.
            // Without a message, only ReceivedDate (today at midnight) is set before rendering.
            if (createSalutationAndClosing)
            {
                // Only empty values are rendered, so a contact's stored salutation or closing is
                // kept as it is.
                if (string.IsNullOrEmpty(emailTemplateModel.Salutation))
                {
                    emailTemplateModel.Salutation = GetSalutationText(emailTemplateModel);
                }

                if (string.IsNullOrEmpty(emailTemplateModel.Closing))
                {
                    emailTemplateModel.Closing = GetClosingText(emailTemplateModel);
                }
            }

            return emailTemplateModel;
        }

        /// <summary>
        /// True when the mail lies in one of the mailbox's special folders for the user's own
        /// mails, Drafts or Sent Items, which are not answered with a template. A failure is
        /// logged and gives false.
        /// </summary>
        public bool DoesMailboxHaveSpecialFolders(MailItem mailItem)
        {
            NameSpace session = null;
            MAPIFolder specialFolder = null,
                       mailItemParentFolder = null;

            try
            {
                session = OutlookApplication.Session;

                // A parent that is not a MAPIFolder leads straight to false without fetching the
                // default folders.
                mailItemParentFolder = mailItem.Parent as MAPIFolder;

                if (mailItemParentFolder != null)
                {
                    // Folders are compared by EntryID, since two COM wrappers of one folder are
                    // distinct objects. Each default folder that does not match is released at
                    // once. A matching one stays in specialFolder, and the finally releases it
                    // after the return.
                    foreach (var specialFolderType in new[] { OlDefaultFolders.olFolderDrafts, OlDefaultFolders.olFolderSentMail })
                    {
                        specialFolder = session.GetDefaultFolder(specialFolderType);

                        if (mailItemParentFolder.EntryID == specialFolder.EntryID)
                        {
                            return true;
                        }

                        Marshal.ReleaseComObject(specialFolder);
                        specialFolder = null;
                    }
                }

                return false;
            }
            catch (System.Exception ex)
            {
                if (_logger.IsEnabled(NLog.LogLevel.Warn))
                {
                    _logger.Log(NLog.LogLevel.Warn, "Failed to determine mail item folder: {0}", ex);
                }

                return false;
            }
            finally
            {
                if (specialFolder != null)
                {
                    Marshal.ReleaseComObject(specialFolder);
                }

                if (mailItemParentFolder != null)
                {
                    Marshal.ReleaseComObject(mailItemParentFolder);
                }

                if (session != null)
                {
                    Marshal.ReleaseComObject(session);
                }
            }
        }

        /// <summary>
        /// Rich text is reported as Html as well; plain text and any other format give PlainText.
        /// </summary>
        public TextFormat GetBodyFormat(MailItem mailItem)
        {
            if (mailItem.BodyFormat == OlBodyFormat.olFormatHTML || 
                mailItem.BodyFormat == OlBodyFormat.olFormatRichText)
            {
                return TextFormat.Html;
            }

            return TextFormat.PlainText;
        }

        /// <summary>
        /// Leaves only the text written in this mail, without the quoted original. A null or empty
        /// body is returned unchanged, so null stays null.
        /// </summary>
        public string GetBodyTextWithoutTextFromOriginalMail(MailItem mailItem)
        {
            var body = mailItem.Body;

            if (string.IsNullOrEmpty(body))
            {
                return body;
            }

            // The divider that comes first in the body cuts it, case-insensitively.
            return EmailAnalyzer.GetNewText(body);
        }

        /// <summary>
        /// A Closing already on the model is returned without rendering. Otherwise GreetingHelper
        /// picks a template by culture name, greeting form, gender, name knowledge and the
        /// preference flag, and TemplateService fills it from the same model, for example with its
        /// Firstname or Lastname.
        /// </summary>
        public string GetClosingText(EmailTemplateModel templateModel)
        {
            string closingTemplateText = null;
            TemplateRenderResult closingRenderResult = null;

            if (!string.IsNullOrEmpty(templateModel.Closing))
            {
                return templateModel.Closing;
            }

            // The model's culture goes into the greeting lookup; without one the thread cultures are tried.
            closingTemplateText = GreetingHelper.GetClosingTemplate(
                templateModel.CultureId?.Name, templateModel.GreetingForm, templateModel.Gender, templateModel.IsNameKnown, templateModel.IgnoreGreetingFormPreference);

            closingRenderResult = TemplateService.RenderTemplate(closingTemplateText, templateModel, true);
            return closingRenderResult.RenderedTemplate;
        }

        /// <summary>
        /// Outlook's ConversationIndex is a hex string whose first 22 bytes (44 characters) form
        /// the conversation header, and each reply appends a 5-byte block (10 characters). A reply
        /// with a 54-character index therefore gives the same 44-character id as its root. Indexes
        /// shorter than 44 characters, or empty ones, give null.
        /// </summary>
        public string GetConversationId(MailItem mailItem)
        {
            if (!string.IsNullOrEmpty(mailItem.ConversationIndex))
            {
                if (mailItem.ConversationIndex.Length >= 44)
                {
                    return mailItem.ConversationIndex.Substring(0, 44);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the item itself when it lacks an index or topic, or when its index is only the
        /// header. Otherwise it returns a mail in the same folder with the same topic whose index
        /// equals that header, or null when there is no folder parent or no match. A found mail is
        /// the caller's to release.
        /// </summary>
        public MailItem GetConversationRoot(MailItem mailItem)
        {
            MAPIFolder folder = null;
            Items items = null;

            string conversationId = null;

            int nextCount;

            MailItem parentMailItem;

            try
            {
                if (string.IsNullOrEmpty(mailItem.ConversationIndex) ||
                    string.IsNullOrEmpty(mailItem.ConversationTopic))
                {
                    return mailItem;
                }

                conversationId = GetConversationId(mailItem);

                // An index that equals its own 44-character header has no reply blocks, so this
                // mail starts the conversation.
                if (mailItem.ConversationIndex == conversationId)
                {
                    return mailItem;
                }

                folder = mailItem.Parent as MAPIFolder;

                if (folder == null)
                {
                    return null;
                }

                items = folder.Items;

                nextCount = 1;

                // Double quotes in the topic are doubled so they stay inside the quoted string of
                // the Find filter. Find and FindNext walk the same Items object, which is released
                // only in the finally after the loop.
                parentMailItem = items.Find(string.Format("[ConversationTopic] = \"{0}\"", mailItem.ConversationTopic.Replace("\"", "\"\""))) as MailItem;

                // At most 250 candidates are examined, which bounds the work on folders holding
                // many mails of one topic. Each candidate that is not the root is released before
                // the next one is fetched.
                while (parentMailItem != null && nextCount <= 250)
                {
                    if (parentMailItem.ConversationIndex == conversationId)
                    {
                        return parentMailItem;
                    }

                    Marshal.ReleaseComObject(parentMailItem);
                    
                    nextCount += 1;
                    
                    parentMailItem = items.FindNext() as MailItem;
                }

                // Other folders are not searched, so a root stored in a different folder gives
                // null.
                return null;
            }
            finally
            {
                if (items != null)
                {
                    Marshal.ReleaseComObject(items);
                }

                if (folder != null)
                {
                    Marshal.ReleaseComObject(folder);
                }
            }
        }

        /// <summary>
        /// The mail of the active inspector when that inspector shows the given mail (by EntryID),
        /// else null. A returned mail item is the caller's to release.
        /// </summary>
        public MailItem GetMailItemFromInspector(MailItem mailItem)
        {
            Inspector inspector = null;
            MailItem inspectorMailItem = null;

            try
            {
                // ActiveInspector returns null when no item window is open, which leads straight
                // to null.
                inspector = OutlookApplication.ActiveInspector();

                if (inspector != null)
                {
                    inspectorMailItem = inspector.CurrentItem as MailItem;

                    // The inspector's item and the given mail are distinct COM wrappers, hence the
                    // EntryID comparison. A non-matching item is released here because only a
                    // match is handed back.
                    if (inspectorMailItem != null && inspectorMailItem.EntryID == mailItem.EntryID)
                    {
                        return inspectorMailItem;
                    }

                    if (inspectorMailItem != null)
                    {
                        Marshal.ReleaseComObject(inspectorMailItem);
                    }
                }

                return null;
            }
            finally
            {
                if (inspector != null)
                {
                    Marshal.ReleaseComObject(inspector);
                }
            }
        }

        /// <summary>
        /// Mirrors the model-based GetClosingText. A Salutation already on the model is returned as
        /// is; otherwise a template chosen from the model's culture name, greeting form, gender,
        /// IsNameKnown and IgnoreGreetingFormPreference is rendered against the model. A null
        /// CultureId passes a null name to the lookup.
        /// </summary>
        public string GetSalutationText(EmailTemplateModel templateModel)
        {
            string salutationTemplateText = null;
            TemplateRenderResult salutationRenderResult = null;

            if (!string.IsNullOrEmpty(templateModel.Salutation))
            {
                return templateModel.Salutation;
            }

            salutationTemplateText = GreetingHelper.GetSalutationTemplate(
                templateModel.CultureId?.Name, templateModel.GreetingForm, templateModel.Gender, templateModel.IsNameKnown, templateModel.IgnoreGreetingFormPreference);

            salutationRenderResult = TemplateService.RenderTemplate(salutationTemplateText, templateModel, true);
            return salutationRenderResult.RenderedTemplate;
        }

        /// <summary>
        /// Builds a salutation for a recipient without a received mail. Unless ignoreContactInfo is
        /// set, a stored contact's own salutation is returned directly. The contact's gender
        /// replaces toGender even when ignoreContactInfo is set, while its greeting form replaces
        /// the argument only when the flag is not set. culture must not be null, since its Name is
        /// read.
        /// </summary>
        public string GetSalutationText(
            CultureInfo culture, 
            GreetingForm greetingForm, 
            Gender toGender,
            string toFirstname, 
            string toLastname, 
            string toFullname, 
            string toEmailAddress, 
            bool isNameKnown,
            bool ignoreContactInfo = false)
        {
            // Get contact info from database

            var contactInfo = GetContactInfo(toEmailAddress);

            if (contactInfo != null)
            {
                if (!ignoreContactInfo)
                {
                    // Return custom salutation
                    if (!string.IsNullOrEmpty(contactInfo.Salutation))
                    {
                        return contactInfo.Salutation;
                    }
                }

                toGender = contactInfo.GenderAsEnum;

                if (!ignoreContactInfo)
                {
                    greetingForm = contactInfo.GreetingFormAsEnum;
                }
            }

            // The fifth argument, which the model-based overload fills from
            // IgnoreGreetingFormPreference, is fixed to false here. The rendering model sets
            // IsNameKnown to false whatever the argument and leaves culture and greeting form
            // unset, so isNameKnown only reaches the template lookup.
            var salutationTemplateText = GreetingHelper.GetSalutationTemplate(culture.Name, greetingForm, toGender, isNameKnown, false);
            var templateModel = new EmailTemplateModel
            {
                IsNameKnown = false,
                MailReceiverAddress = toEmailAddress,
                Firstname = toFirstname,
                Lastname = toLastname,
                Fullname = toFullname,
                Gender = toGender
            };

            var renderResult = TemplateService.RenderTemplate(salutationTemplateText, templateModel, true);

            return renderResult.RenderedTemplate;
        }

        /// <summary>
        /// Unlike the salutation overload, ignoreContactInfo skips the database entirely, so the
        /// given gender and greeting form stay in use. Without that flag, a contact's own closing
        /// is returned directly; otherwise its gender and greeting form replace the arguments.
        /// </summary>
        public string GetClosingText(
                    CultureInfo culture,
                    GreetingForm greetingForm,
                    Gender toGender,
                    string toFirstname,
                    string toLastname,
                    string toFullname,
                    string toEmailAddress,
                    bool isNameKnown,
                    bool ignoreContactInfo = false)
        {
            // Get contact info from database
            if (!ignoreContactInfo)
            {
                var contactInfo = GetContactInfo(toEmailAddress);

                if (contactInfo != null)
                {
                    // Return custom closing
                    if (!string.IsNullOrEmpty(contactInfo.Closing))
                    {
                        return contactInfo.Closing;
                    }

                    toGender = contactInfo.GenderAsEnum;
                    greetingForm = contactInfo.GreetingFormAsEnum;
                }
            }

            // The fifth argument, which the model-based overload fills from
            // IgnoreGreetingFormPreference, is fixed to true here, the opposite of the salutation
            // overload.
            var closingTemplateText = GreetingHelper.GetClosingTemplate(culture.Name, greetingForm, toGender, isNameKnown, true);
            var templateModel = new EmailTemplateModel
            {
                IsNameKnown = false,
                MailReceiverAddress = toEmailAddress,
                Firstname = toFirstname,
                Lastname = toLastname,
                Fullname = toFullname,
                Gender = toGender
            };

            var renderResult = TemplateService.RenderTemplate(closingTemplateText, templateModel, true);

            return renderResult.RenderedTemplate;
        }

        /// <summary>
        /// Returns the first item of the active explorer's selection when it is a mail, and that
        /// mail is the caller's to release. No explorer, an empty selection, a non-mail item or a
        /// failure gives null, and a failure is logged as a warning.
        /// </summary>
        public MailItem GetSelectedMail()
        {
            Explorer explorer = null;
            Selection selection = null;

            object selected = null;

            try
            {
                explorer = OutlookApplication.ActiveExplorer();

                if (explorer != null)
                {
                    selection = explorer.Selection;

                    if (selection != null)
                    {
                        if (selection.Count > 0)
                        {
                            if (selection.Class == OlObjectClass.olSelection)
                            {
                                // COM collections count from 1, so this is the first selected
                                // item. A non-mail item is released because it is not handed back.
                                selected = selection[1];

                                if (selected is MailItem)
                                {
                                    return (MailItem)selected;
                                }
                                else if(selected != null)
                                {
                                    Marshal.ReleaseComObject(selected);
                                }
                            }
                        }
                    }
                }

                return null;
            }
            catch(System.Exception ex)
            {
                if (_logger.IsEnabled(NLog.LogLevel.Warn))
                {
                    _logger.Log(NLog.LogLevel.Warn, "Failed to get selected mail item. Maybe no mail item is selected currently.", ex);
                }

                return null;
            }
            finally
            {
                if (selection != null)
                {
                    Marshal.ReleaseComObject(selection);
                }

                if (explorer != null)
                {
                    Marshal.ReleaseComObject(explorer);
                }
            }
        }

        /// <summary>
        /// This is a lazy iterator: nothing runs until enumeration starts, the empty-body check
        /// included. The database context stays open until enumeration ends or the enumerator is
        /// disposed. The query drops templates whose SuggestionKeywords is null and loads only Id
        /// and keywords.
        /// </summary>
        public IEnumerable<long> GetSuggestedTemplateIds(MailItem mailItem)
        {
            if (string.IsNullOrEmpty(mailItem.Body))
            {
                yield break;
            }

            using (var dbContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var templatesWithKeywords = (from template in dbContext.EmailTemplates
                                                    where template.SuggestionKeywords != null
                                                    select new
                                                    {
                                                        Id = template.Id,
                                                        SuggestionKeywords = template.SuggestionKeywords
                                                    });

                foreach (var templateWithKeywords in templatesWithKeywords)
                {
                    // Keywords are split at commas without trimming, so "invoice, offer" yields "
                    // offer" with its leading space. A template is suggested when any keyword
                    // occurs, lowercased on both sides, in the body or the subject. For example,
                    // keywords "invoice,offer" and the subject "Your Offer" yield the template's
                    // id once.
                    var templateKeywords = templateWithKeywords.SuggestionKeywords.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                    if (templateKeywords.Any(key =>
                    {
                        // The lambda runs per keyword, so Body and Subject are read from the mail
                        // again for each one.
                        var body = mailItem.Body;
                        if (!string.IsNullOrEmpty(body) && body.ToLower().Contains(key.ToLower()))
                        {
                            return true;
                        }

                        var subject = mailItem.Subject;
                        if (!string.IsNullOrEmpty(subject) && subject.ToLower().Contains(key.ToLower()))
                        {
                            return true;
                        }

                        return false;
                    }))
                    {
                        yield return templateWithKeywords.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first attachment whose Size is above 0; attachments of size 0 are
        /// passed over. Indexes start at 1, and Count is read again on each pass. The inner finally
        /// releases each attachment, including the one that ends the loop with a return.
        /// </summary>
        public bool HasMailItemAttachments(MailItem mailItem)
        {
            Microsoft.Office.Interop.Outlook.Attachments attachments = null;
            int i;
            Attachment attachment = null;

            try
            {
                attachments = mailItem.Attachments;

                i = 1;
                while (i <= attachments.Count)
                {
                    attachment = null;
                    try
                    {
                        attachment = attachments[i];
                        if (attachment.Size > 0)
                        {
                            return true;
                        }
                    }
                    finally
                    {
                        if (attachment != null)
                        {
                            Marshal.ReleaseComObject(attachment);
                        }
                    }

                    i += 1;
                }

                return false;
            }
            finally
            {
                if (attachments != null)
                {
                    Marshal.ReleaseComObject(attachments);
                }
            }
        }

        /// <summary>
        /// Returns false when WordEditor is not a Word Document. This wrapper releases the document
        /// after the Document overload returns; that overload does not release it.
        /// </summary>
        public bool InsertHtmlToMailBody(Microsoft.Office.Interop.Outlook.Inspector inspector, string html)
        {
            Microsoft.Office.Interop.Word.Document document = null;

            try
            {
                document = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;

                if (document != null)
                {
                    return InsertHtmlToMailBody(document, html);
                }

                return false;
            }
            finally
            {
                if (document != null)
                {
                    Marshal.ReleaseComObject(document);
                }
            }
        }

        /// <summary>
        /// Inserts the HTML at the cursor, replacing the selection, and puts the cursor behind it.
        /// Word converts the HTML when it inserts it as a file. Any exception yields false.
        /// </summary>
        public bool InsertHtmlToMailBody(Microsoft.Office.Interop.Word.Document document, string html)
        {
            Microsoft.Office.Interop.Word.Range range = null;
            string htmlFile = null;

            try
            {
                // The file name is a GUID in "N" form (32 hex digits), so separate inserts never
                // share a temp file. Encoding.UTF8 makes WriteAllText write a byte order mark,
                // which marks the file's encoding for Word. The finally deletes the file whether
                // or not the insert succeeded.
                htmlFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".htm");
                File.WriteAllText(htmlFile, html, Encoding.UTF8);

                range = GetCursorRange(document);
                range.InsertFile(htmlFile);
                range.Collapse(Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd);
                range.Select();

                return true;
            }
            catch (System.Exception ex)
            {
                if (_logger.IsEnabled(NLog.LogLevel.Warn))
                {
                    _logger.Log(NLog.LogLevel.Warn, "Failed to insert HTML into the mail body: {0}", ex);
                }

                return false;
            }
            finally
            {
                if (range != null)
                {
                    Marshal.ReleaseComObject(range);
                }

                if (htmlFile != null && File.Exists(htmlFile))
                {
                    File.Delete(htmlFile);
                }
            }
        }

        public bool InsertTextToMailBody(Microsoft.Office.Interop.Outlook.Inspector inspector, string text)
        {
            Microsoft.Office.Interop.Word.Document document = null;

            try
            {
                document = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;

                if (document != null)
                {
                    return InsertTextToMailBody(document, text);
                }

                return false;
            }
            finally
            {
                if (document != null)
                {
                    Marshal.ReleaseComObject(document);
                }
            }
        }

        /// <summary>
        /// Inserts the text at the cursor, replacing the selection, and puts the cursor behind it.
        /// Any exception yields false.
        /// </summary>
        public bool InsertTextToMailBody(Microsoft.Office.Interop.Word.Document document, string text)
        {
            Microsoft.Office.Interop.Word.Range range = null;

            try
            {
                range = GetCursorRange(document);
                // Setting Text replaces whatever the selection covered; with an empty selection
                // the text is simply inserted at the cursor.
                range.Text = text;
                range.Collapse(Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd);
                range.Select();

                return true;
            }
            catch (System.Exception ex)
            {
                if (_logger.IsEnabled(NLog.LogLevel.Warn))
                {
                    _logger.Log(NLog.LogLevel.Warn, "Failed to insert text into the mail body: {0}", ex);
                }

                return false;
            }
            finally
            {
                if (range != null)
                {
                    Marshal.ReleaseComObject(range);
                }
            }
        }

        /// <summary>
        /// Works on the plain Body, not through Word: the text and a line break are put in front of
        /// the existing body. A null Body leaves the text followed by a line break.
        /// </summary>
        public void InsertTextToMailBody(MailItem mailItem, string text)
        {
            mailItem.Body = text + Environment.NewLine + mailItem.Body;
        }

        /// <summary>
        /// Only the text written in this mail is checked, so an attachment mentioned only in the
        /// quoted original does not count.
        /// </summary>
        public bool IsAttachmentMentionedInMailBody(MailItem mailItem)
        {
            var body = GetBodyTextWithoutTextFromOriginalMail(mailItem);

            return EmailAnalyzer.ContainsAttachmentIdentifier(body);
        }

        /// <summary>
        /// True only when the mail sits directly in the session's default Inbox; its subfolders
        /// give false. On failure the warning is logged, and control leaves the catch for the final
        /// return false.
        /// </summary>
        public bool IsIncommingMail(MailItem mailItem)
        {
            NameSpace session = null;
            MAPIFolder defaultInboxFolder = null,
                       mailItemParentFolder = null;

            try
            {
                session = OutlookApplication.Session;

                defaultInboxFolder = session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

                mailItemParentFolder = mailItem.Parent as MAPIFolder;

                if (mailItemParentFolder != null)
                {
                    if (mailItemParentFolder.EntryID == defaultInboxFolder.EntryID)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch(System.Exception ex)
            {
                if (_logger.IsEnabled(NLog.LogLevel.Warn))
                {
                    _logger.Log(NLog.LogLevel.Warn, "Failed to determine mail item folder: {0}", ex);
                }
            }
            finally
            {
                if (mailItemParentFolder != null)
                {
                    Marshal.ReleaseComObject(mailItemParentFolder);
                }

                if (defaultInboxFolder != null)
                {
                    Marshal.ReleaseComObject(defaultInboxFolder);
                }

                if (session != null)
                {
                    Marshal.ReleaseComObject(session);
                }
            }

            return false;
        }

        /// <summary>
        /// Null or empty subjects, and subjects starting with no listed prefix, are returned
        /// unchanged.
        /// </summary>
        public string RemoveRedundantReplyPrefixesFromSubject(string subject)
        {
            string subjectWithoutPrefix = null,
                   subjectPrefix = null;

            if (string.IsNullOrEmpty(subject))
            {
                return subject;
            }

            if (!subject.StartsWithAnyOf(_replyPrefixes))
            {
                return subject;
            }

            // Strips one prefix per pass until the rest no longer starts with a prefix, so only
            // the last prefix stays: "RE:AW:RE:Hello" gives "RE:Hello". Spaces after a prefix are
            // skipped, so "AW: AW: Hello", as Outlook writes a reply to a reply, gives "AW: Hello".
            while(true)
            {
                subjectPrefix = _replyPrefixes.FirstOrDefault(key => subject.StartsWith(key));

                if (subjectPrefix != null)
                {
                    // The prefix that ends the loop keeps the spacing that followed it. "RE: AW:
                    // Hello" first drops "RE:" and trims to "AW:  Hello"; on the next pass the
                    // remainder "  Hello" starts with no prefix, so "AW:  Hello" is returned with
                    // both spaces.
                    subjectWithoutPrefix = subject.Substring(subjectPrefix.Length);
                    
                    if (!subjectWithoutPrefix.TrimStart().StartsWithAnyOf(_replyPrefixes))
                    {
                        break;
                    }

                    subject = subjectWithoutPrefix.TrimStart();
                }
            }

            return subject;
        }

        public bool ReplaceTextInMailBody(Microsoft.Office.Interop.Outlook.Inspector inspector, string oldText, string newText)
        {
            Microsoft.Office.Interop.Word.Document document = null;

            try
            {
                document = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;

                if (document != null)
                {
                    return ReplaceTextInMailBody(document, oldText, newText);
                }

                return false;
            }
            finally
            {
                if (document != null)
                {
                    Marshal.ReleaseComObject(document);
                }
            }
        }

        /// <summary>
        /// A null document gives false. The document belongs to the caller; only the range and the
        /// Find object taken from it are released here.
        /// </summary>
        public bool ReplaceTextInMailBody(Microsoft.Office.Interop.Word.Document document, string oldText, string newText)
        {
            Microsoft.Office.Interop.Word.Range documentRange = null;
            Microsoft.Office.Interop.Word.Find find = null;

            try
            {
                if (document != null)
                {
                    try
                    {
                        // Line breaks in both texts are swapped for Word's codes before Word searches.
                        // The old text is tried as line breaks (^l) and, only if nothing was replaced,
                        // as paragraph marks (^p). Every occurrence is replaced, and any exception yields
                        // false.
                        newText = newText.Replace(Environment.NewLine, "^l");

                        // Content spans the whole body, so wdReplaceAll covers the entire document
                        // and not just the selection.
                        documentRange = document.Content;
                        find = documentRange.Find;
                        System.Console.Out.WriteLine(documentRange.Text);

                        // Word reads "^" sequences as special codes in both the find and the
                        // replace text, so a caret in oldText or newText is interpreted by Word
                        // rather than matched literally.
                        if (!find.Execute(
                                FindText: oldText.Replace(Environment.NewLine, "^l"),
                                ReplaceWith: newText,
                                Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll))
                        {
                            return find.Execute(
                                FindText: oldText.Replace(Environment.NewLine, "^p"),
                                ReplaceWith: newText,
                                Replace: Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll);
                        }

                        return true;
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }

                return false;
            }
            finally
            {
                if (find != null)
                {
                    Marshal.ReleaseComObject(find);
                }

                if (documentRange != null)
                {
                    Marshal.ReleaseComObject(documentRange);
                }
            }
        }

        /// <summary>
        /// Plain-text variant that replaces only the first occurrence: body "Dear X, X" with
        /// oldText "X" and newText "Y" becomes "Dear Y, X". It returns true whether or not anything
        /// was replaced, and an empty body is left alone.
        /// </summary>
        public bool ReplaceTextInMailBody(MailItem mailItem, string oldText, string newText)
        {
            int index;

            if (!string.IsNullOrEmpty(mailItem.Body))
            {
                if (mailItem.Body.Contains(oldText))
                {
                    index = mailItem.Body.IndexOf(oldText);

                    if (index >= 0)
                    {
                        mailItem.Body = mailItem.Body.Substring(0, index) + newText + mailItem.Body.Substring(index + oldText.Length);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns nothing, so an inspector without a Word editor leaves the document as it is and
        /// gives no sign.
        /// </summary>
        public void UpdateCursorPosition(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            Microsoft.Office.Interop.Word.Document document = null;

            try
            {
                document = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;

                if (document != null)
                {
                    UpdateCursorPosition(document);
                }
            }
            finally
            {
                if (document != null)
                {
                    Marshal.ReleaseComObject(document);
                }
            }
        }

        /// <summary>
        /// Removes the first cursor marker a template left in the document and puts the cursor
        /// where it stood. Without a marker nothing changes.
        /// </summary>
        public void UpdateCursorPosition(Microsoft.Office.Interop.Word.Document document)
        {
            Microsoft.Office.Interop.Word.Range documentRange = null;
            Microsoft.Office.Interop.Word.Find find = null;

            try
            {
                documentRange = document.Content;
                find = documentRange.Find;

                // Without Replace, Execute moves the range to the text found.
                if (find.Execute(FindText: Constants.CursorMarker))
                {
                    // Emptying the found range removes the marker and leaves the range collapsed
                    // where it began, so Select places the cursor exactly there.
                    documentRange.Text = string.Empty;
                    documentRange.Select();
                }
            }
            finally
            {
                if (find != null)
                {
                    Marshal.ReleaseComObject(find);
                }

                if (documentRange != null)
                {
                    Marshal.ReleaseComObject(documentRange);
                }
            }
        }

        #endregion
        #region /* ------ PRIVATE FUNCTIONS -------------------------------------------------- */

        /// <summary>
        /// The selection, through Word's predefined bookmark "\Sel". The caller releases the range.
        /// </summary>
        private Microsoft.Office.Interop.Word.Range GetCursorRange(Microsoft.Office.Interop.Word.Document document)
        {
            Microsoft.Office.Interop.Word.Bookmarks bookmarks = null;
            Microsoft.Office.Interop.Word.Bookmark selectionBookmark = null;

            try
            {
                bookmarks = document.Bookmarks;
                selectionBookmark = bookmarks[@"\Sel"];
                // The returned Range is a separate COM object, so releasing the bookmark and the
                // collection in the finally leaves it usable.
                return selectionBookmark.Range;
            }
            finally
            {
                if (selectionBookmark != null)
                {
                    Marshal.ReleaseComObject(selectionBookmark);
                }

                if (bookmarks != null)
                {
                    Marshal.ReleaseComObject(bookmarks);
                }
            }
        }

        /// <summary>
        /// The address is lowercased and compared by equality, so a stored address matches only if
        /// it is kept in lower case. Null or empty gives null without touching the database. Each
        /// call resolves a new context from the container and disposes it before returning, and
        /// callers read the found entity after that.
        /// </summary>
        public ContactInfo GetContactInfo(string receiverEmailAddress)
        {
            ContactInfo found;

            if (string.IsNullOrEmpty(receiverEmailAddress))
            {
                return null;
            }

            using (var dbContext = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var receiverEmailAddressLwr = receiverEmailAddress.ToLower();

                found = dbContext.ContactInfos.FirstOrDefault(key => key.EmailAddress == receiverEmailAddressLwr);
            }

            return found;
        }

        #endregion

    }

}
