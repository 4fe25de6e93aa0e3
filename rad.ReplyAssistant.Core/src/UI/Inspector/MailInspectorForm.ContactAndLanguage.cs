/*
 * Handles the send-time check for missing attachments, the contact record kept for each email
 * address, the language menu, template previews, creating a template from selected text, and the
 * formal/informal greeting toggle. The contact's address is the sender's when reading and the
 * first recipient's when composing; FindSenderContact only reads that record, while
 * UpdateContactRecord creates or changes it. ApplyCulture and SetGreetingForm change the form's
 * state, refresh the salutation and closing text, then save the choice through
 * UpdateContactRecord. Methods that hold Outlook or Word COM objects release them in finally
 * blocks, in the reverse order they were obtained.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using HtmlAgilityPack;
using Microsoft.Office.Interop.Outlook;
using NLog;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Components;
using rad.ReplyAssistant.Core.UI.Settings;
using rad.ReplyAssistant.Core.UI.Templating;
using System.Windows.Controls;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using Telerik.Windows;
using Microsoft.Office.Interop.Word;
using Unity;
using Telerik.Windows.Controls;
using Outlook = Microsoft.Office.Interop.Outlook;
using ItemsControl = System.Windows.Controls.ItemsControl;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace rad.ReplyAssistant.Core.UI.Inspector
{
    /// <summary>
    /// Interaction logic for MailInspectorForm.xaml
    /// </summary>
    public partial class MailInspectorForm
    {
        /// <summary>
        /// A shown warning cancels the send unless the user confirms the dialog. When the setting is
        /// off, or no warning is needed, the caller's value goes through unchanged.
        /// </summary>
        private void ConfirmMissingAttachments(ref bool cancel)
        {
            // Declared before the try so the finally block can release whatever was obtained, even
            // when an exception is thrown partway through.
            Outlook.MailItem mailItem = null;
            MissingAttachmentWarningWindow warningWindow = null;
            bool? dialogResult = null;

            try
            {
                mailItem = this.MailItem;
                // When this setting is off, nothing below runs and the caller's cancel value is
                // left as it was.
                if (SettingsService.GetSettingValue<bool>(ApplicationSettings.SendMail_CheckForMissingAttachmentOnEnabled))
                {
                    // The warning needs both conditions: the mail has no attachments and its body
                    // mentions one.
                    if (!EmailService.HasMailItemAttachments(mailItem) && EmailService.IsAttachmentMentionedInMailBody(mailItem))
                    {
                        warningWindow = DependencyManager.Container.Resolve<MissingAttachmentWarningWindow>();
                        // The send stops unless the user confirms below.
                        cancel = true;
                        // ShowDialog returns a nullable bool, so closing the window (null) and
                        // declining (false) both leave cancel set to true.
                        dialogResult = warningWindow.ShowDialog();
                        if (dialogResult != null && dialogResult.Value)
                        {
                            // send mail anway
                            cancel = false;
                        }
                    }
                }
            }
            finally
            {
                if (mailItem != null)
                {
                    // Releases the MailItem reference held by this method.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>Gets a 
        /// Contact record from the database for the currently
        /// active OutlookMailMessageItem.
        /// </summary>
        /// <param name="db">An open connection to the database.</param>
        /// <returns>Contact info for the <b>Sender</b>
        /// of the currently active mail message if it exists in the database.
        /// Otherwise <b>null</b>.</returns>
        private ContactInfo FindSenderContact(IDatabaseContext db)
        {
            Outlook.MailItem mailItem = null;
            Outlook.Recipients recipients = null;
            Outlook.Recipient recipient = null;
            string emailadr = null;

            try
            {
                // The same address is chosen by UpdateContactRecord, so a record it writes is the
                // one found here.
                mailItem = this.MailItem;

                // resolve email address to use
                if (isInReadMode)
                {
                    // only the sender's email address
                    emailadr = mailItem.SenderEmailAddress;
                }
                else
                {
                    // use the first recipient's email address
                    recipients = mailItem.Recipients;
                    if (recipients.Count > 0)
                    {
                        // Outlook collections are 1-based, so index 1 is the first recipient.
                        recipient = recipients[1];
                    }

                    // With no recipients, recipient stays null, emailadr stays null, and the
                    // method returns null without querying.
                    if (recipient != null)
                    {
                        emailadr = recipient.Address;
                    }
                }

                if (emailadr != null)
                {
                    var emailAddress = emailadr.ToLower();
                    // If several rows share the address, only the first match is returned.
                    var contact = db.ContactInfos.FirstOrDefault(c => c.EmailAddress == emailAddress);
                    if (contact != null)
                    {
                        // contact was found, return it
                        return contact;
                    }
                }

                return null;
            }
            finally
            {
                // IMPORTANT: to prevent memory leaks
                if (recipient != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recipient);

                // The recipient is released before the collection it came from, and the collection
                // before the mail item.
                if (recipients != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recipients);

                if (mailItem != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
            }
        }

        private void ApplyCulture(System.Globalization.CultureInfo ci)
        {
            // The field is set first because the calls below, including UpdateContactRecord for a
            // new contact, read culture.
            culture = ci;

            // refresh UI

            TemplatesTree.Culture = culture;
            // Suggested template ids are computed only when the in-focus badge setting is on;
            // otherwise the tree gets null.
            TemplatesTree.SuggestedTemplatesIds = SettingsService.GetSettingValue<bool>(ApplicationSettings.MailInspector_TemplatesTreeView_EnableInFocusBadge) ? EmailService.GetSuggestedTemplateIds(MailItem).ToList() : null;
            TemplatesTree.Refresh(true);


            UpdateLanguageMenuChecks();
            RefreshTemplatePreviews();
            RefreshSalutationText();
            RefreshClosingText();

            // Saves the culture name, such as "de-DE", as the contact's language and leaves the
            // greeting form unchanged.
            UpdateContactRecord(ci.Name);
        }

        /// <summary>Stores data to the <see cref="Contact"/>
        /// database table from the input fields on form.
        /// </summary>
        private void UpdateContactRecord(string language = null, GreetingForm? contactGreetingForm = default(GreetingForm?))
        {
            // Both parameters default to null, meaning "leave as is"; the record is still created
            // if missing, so a call with no arguments only ensures the contact exists.
            Outlook.MailItem mailItem = null;
            Outlook.Recipients recipients = null;
            Outlook.Recipient recipient = null;

            try
            {
                // All reads and writes share one transaction; if an exception is thrown before
                // Commit, Commit is skipped.
                using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
                using (IDatabaseTransaction transaction = db.BeginTransaction(true))
                {
                    string emailadr = null;
                    mailItem = this.MailItem;

                    // resolve email address to use
                    if (isInReadMode)
                    {
                        // only the sender's email address
                        emailadr = mailItem.SenderEmailAddress;
                    }
                    else
                    {
                        // use the first recipient's email address or only available email address
                        recipients = mailItem.Recipients;
                        if (recipients.Count > 0)
                            recipient = recipients[1];

                        if (recipient != null)
                            emailadr = recipient.Address;
                    }

                    // With no usable address, nothing is written and the transaction is never
                    // committed.
                    if (emailadr != null)
                    {
                        var emailAddress = emailadr.ToLower();
                        var contact = db.ContactInfos.FirstOrDefault(c => c.EmailAddress == emailAddress);
                        // A missing contact is built from an analysis of the message produced by
                        // BuildMailMessage(true).
                        if (contact == null)
                        {
                            var firstSentMail = BuildMailMessage(true);
                            contact = new ContactInfo();
                            contact.EmailAddress = emailAddress;

                            // try get gender and name from email titles
                            contact.GreetingFormAsEnum = EmailAnalyzer.DetectFormOfGreeting(firstSentMail);
                            // An undetected greeting form falls back to Formal, so new contacts
                            // never store Unknown.
                            if (contact.GreetingFormAsEnum == GreetingForm.Unknown)
                            {
                                contact.GreetingFormAsEnum = GreetingForm.Formal;
                            }
                            // Defaults: the current culture's name and Male; the gender is
                            // replaced below only if a name is detected.
                            contact.Language = this.culture.Name;
                            contact.GenderAsEnum = Gender.Male;

                            // A null result leaves the name fields unset and the gender at Male.
                            var mailMessage = EmailAnalyzer.DetectToNameInBody(firstSentMail, true);
                            if (mailMessage != null)
                            {
                                contact.Fullname = mailMessage.Fullname;
                                contact.Firstname = mailMessage.Firstname;
                                contact.Lastname = mailMessage.Lastname;
                                contact.GenderAsEnum = mailMessage.Gender;
                            }

                            // The overrides below still apply to this same object after insertion,
                            // so a new contact saves with them in one SubmitChanges.
                            db.ContactInfos.InsertOnSubmit(contact);
                        }

                        // Applies to both new and existing contacts; for a new one it replaces the
                        // culture default set above.
                        if (language != null)
                        {
                            // update metadata
                            contact.Language = language;
                        }

                        if (contactGreetingForm != null)
                        {
                            contact.GreetingFormAsEnum = contactGreetingForm.Value;
                        }

                        // Changes are submitted before the transaction is committed.
                        db.SubmitChanges();
                        transaction.Commit();
                    }
                }
            }
            finally
            {
                // IMPORTANT: to prevent memory leaks
                if (recipient != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recipient);

                if (recipients != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recipients);

                if (mailItem != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
            }
        }

        private void UpdateLanguageMenuChecks()
        {
            // The button icon follows the current culture, independent of which menu items match.
            this.LanguageButton.Icon = new BitmapImage(new Uri(CultureTools.Current.GetIconUriForLanguage(culture), UriKind.Relative));
            foreach (var mnu in this.LanguageMenu.Items.OfType<RadMenuItem>())
            {
                // Items without a string Tag keep their check state; the others are checked only
                // on an exact, case-sensitive match with culture.Name.
                if (mnu.Tag is String)
                    mnu.IsChecked = (((String)mnu.Tag) == culture.Name);
            }
        }

        private void LanguageMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            RadMenuItem mi = sender as RadMenuItem;
            // Only menu items whose Tag is a string culture name trigger a change; a name the
            // runtime does not recognize makes the CultureInfo constructor throw.
            if (mi == null) return;

            var lang = mi.Tag as string;
            if (lang == null) return;

            ApplyCulture(new System.Globalization.CultureInfo(lang));
        }

        private void TemplatesTreeView_OnSelectedTemplateChanged(object sender, EventArgs e)
        {
            // Clearing first means the preview stays empty and disabled when nothing is selected
            // or no variant exists for the current model.
            TemplatePreview.Text = string.Empty;
            TemplatePreview.IsEnabled = false;

            if (TemplatesTree.SelectedTemplate != null)
            {
                var templateId = TemplatesTree.SelectedTemplate.Id;
                EmailTemplateVariant variant;
                // The template model exists only long enough to resolve the variant for the
                // selected template id.
                using (var model = BuildEmailTemplateModel(true))
                {
                    variant = GetTemplateVariant(templateId, model);
                }

                if (variant != null)
                {
                    TemplatePreview.Text = variant.Body;
                    TemplatePreview.IsEnabled = true;
                }

            }
        }

        /// <summary>
        /// Filled by Unity property injection when the form is resolved from the container.
        /// </summary>
        [Dependency]
        public EditEmailTemplateWindowManager EditEmailTemplateWindowManager
        {
            get { return editEmailTemplateWindowManager; }
            set { editEmailTemplateWindowManager = value; }
        }

        private void TemplatesTreeView_OnCreateTemplateFromSelection(object sender, EventArgs e)
        {
            Document doc = null;

            try
            {
                // If the inspector's WordEditor is not a Word Document, doc is null,
                // GetMessageHtmlText returns null, and no window opens.
                doc = this.GetInspector().WordEditor as Document;

                string htmlContent = GetMessageHtmlText(doc);
                if (!string.IsNullOrEmpty(htmlContent))
                {
                    // Converts reversed "\n\r" pairs and "\r\n" pairs to the platform newline
                    // before the text goes to the editor.
                    htmlContent = htmlContent.Replace("\r\n", Environment.NewLine).Replace("\n\r", Environment.NewLine);

                    // invoke dialog to create email from selected message
                    EditEmailTemplateWindowManager.OpenEditWindow(null, null, null,
                        htmlContent);
                }
            }
            finally
            {
                // IMPORTANT: to prevent memory leaks
                if (doc != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
            }
        }

        /// <summary>
        /// The text selected in the mail's Word editor, as HTML; null without a Word editor.
        /// </summary>
        private string GetMessageHtmlText(Document document)
        {
            Bookmarks bookmarks = null;
            Bookmark selection = null;
            Range selectedRange = null;

            // Without a document there is nothing to read, so null is returned before any COM
            // object is touched.
            if (document == null) return null;

            try
            {
                bookmarks = document.Bookmarks;
                // "\Sel" is Word's predefined bookmark for the current selection.
                selection = bookmarks["\\Sel"];
                selectedRange = selection.Range;
                // An empty selection gives an empty string, which the caller treats like null and
                // opens no editor.
                return string.IsNullOrEmpty(selectedRange.Text) ? string.Empty : HtmlTools.ConvertTextToHtml(selectedRange.Text);
            }
            finally
            {
                // Released in the reverse of the order they were obtained.
                if (selectedRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(selectedRange);
                if (selection != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(selection);
                if (bookmarks != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(bookmarks);
            }
        }

        private void OpenSettingsMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // show settings dialog
            var settingsWindowManager = DependencyManager.Container.Resolve<SettingsWindowManager>();
            // The settings window manager is resolved from the container on each click rather than
            // kept in a field.
            settingsWindowManager.OpenSettingsWindow();

        }

        /// <summary>
        /// Gets or sets the greeting form used for the current message.
        /// </summary>
        private GreetingForm CurrentGreetingForm
        {
            get { return greetingForm; }
            set
            {
                // Setting the property keeps the tooltip in step with the field; writing
                // greetingForm directly would skip that.
                greetingForm = value;
                UpdateGreetingTooltip();
            }
        }

        private void ToggleGreetingFormButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Unknown is treated like Formal, so the first toggle from an undetected form gives
            // Informal; any other value throws.
            switch (greetingForm)
            {
                case GreetingForm.Unknown:
                case GreetingForm.Formal:
                    SetGreetingForm(GreetingForm.Informal);
                    break;
                case GreetingForm.Informal:
                    SetGreetingForm(GreetingForm.Formal);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Updates the form state and tooltip, refreshes the salutation and closing text, then
        /// saves the form with a null language so the contact's stored language is left unchanged.
        /// </summary>
        private void SetGreetingForm(GreetingForm form)
        {
            // update local GUI
            this.CurrentGreetingForm = form;

            // update
            RefreshSalutationText();
            // Both texts are refreshed so the salutation and closing match the newly chosen form.
            RefreshClosingText();

            // store new settings
            UpdateContactRecord(null, form);
        }
    }
}
