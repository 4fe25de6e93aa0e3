/*
 * Saves the inspector pane's notes and layout, and provides helpers for templates, Word text and
 * window focus. Save writes a conversation note and a contact note in one database transaction,
 * then releases the Outlook COM objects it read. ApplyInspectorLayout moves the pane between the
 * top and bottom subpanes and stores the choice as a setting. The two menu handlers keep the Top
 * and Bottom items exclusive, using isSyncingLocationChecks to ignore the check changes they make
 * themselves.
 */
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Components;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Model;
using Unity;
using Button = System.Windows.Controls.Button;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using Word = Microsoft.Office.Interop.Word;

namespace rad.ReplyAssistant.Core.UI.Inspector
{
	/// <summary>
	/// Mail inspector UI control
	/// </summary>
	public partial class MailInspectorForm
	{
		/// <summary>
		/// Setting that keeps the pane's layout; ApplicationManager reads it back at start-up.
		/// </summary>
		private const string CONFIG_FormLocationString = SettingKeys.InspectorLayout;

		/// <summary>
		/// Save associated data
		/// </summary>
		public void Save()
		{
			// When canSave is false, nothing is written.
			if (! canSave)
				return;

			MailItem mailItem = null;
			Recipients msgRecipients = null;
			Recipient msgRecipient = null;

			try
			{
				// Get reference to Outlook.MailItem
				mailItem = MailItem;
				// A missing mail item is only logged, and the save goes on.
				if (mailItem == null)
				{
					if (logger.IsEnabled(NLog.LogLevel.Warn))
						logger.Log(NLog.LogLevel.Warn, "Unexpected - unable to find mail item");
				}

				// Save
				using (IDatabaseContext context = DependencyManager.Container.Resolve<IDatabaseContext>())
				using (IDatabaseTransaction transaction = context.BeginTransaction(true))
				{
					// Save Recipients note
					var conversationNoteText = ConversationTextBox.Text;
					// An empty box leaves any stored conversation note as it is rather than
					// clearing it.
					if (! string.IsNullOrEmpty(conversationNoteText))
					{
						String conversationId = EmailService.GetConversationId(mailItem);
						if (! string.IsNullOrEmpty(conversationId))
						{
							// Works as an upsert: the conversation id is looked up, a row is
							// inserted if none exists, and the row's Note is then overwritten.
							ConversationNote conversationNote = context.ConversationNotes.FirstOrDefault(x => x.ConversationId == conversationId);

							if (conversationNote == null)
							{
								conversationNote = new ConversationNote();
								conversationNote.ConversationId = conversationId;
								context.ConversationNotes.InsertOnSubmit(conversationNote);
							}

							conversationNote.Note = conversationNoteText;
						}
					}

					// Save Sender note
					var contactNoteText = contactNoteTextBox.Text;
					if (! string.IsNullOrEmpty(contactNoteText))
					{
						string recipientEmailAddress = null;
						// In read mode the note is keyed to the sender; when composing, it is
						// keyed to the first recipient. Outlook collections are 1-based, hence
						// index 1.
						if (isInReadMode)
						{
							// Use the sender's email in read mode
							recipientEmailAddress = mailItem.SenderEmailAddress;
						}
						else
						{
							msgRecipients = mailItem.Recipients;
							// Count is checked before indexing; with no recipients the address
							// stays null and no contact note is saved.
							if (msgRecipients.Count > 0)
								msgRecipient = msgRecipients[1];

							// Use first recipient if available
							if (msgRecipient != null)
								recipientEmailAddress = msgRecipient.Address;
						}

						// Save contact note
						if (recipientEmailAddress != null)
						{
							string addr = recipientEmailAddress.ToLower();
							ContactNote note = context.ContactNotes.FirstOrDefault(x => x.ContactEmailAddress == addr);

							if (note == null)
							{
								note = new ContactNote();
								note.ContactEmailAddress = addr;
								context.ContactNotes.InsertOnSubmit(note);
							}

							note.Note = contactNoteText;
						}
					}

					// SaveChanges runs before Commit so that both note changes land in the same
					// transaction.
					context.SaveChanges();
					transaction.Commit();
				}
			}
			finally
			{
				// Runs even when the database throws, and releases the COM objects in the reverse
				// order they were obtained.
				if (msgRecipient != null)
					System.Runtime.InteropServices.Marshal.ReleaseComObject(msgRecipient);
				if (msgRecipients != null)
					System.Runtime.InteropServices.Marshal.ReleaseComObject(msgRecipients);
				if (mailItem != null)
					System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
			}
		}

        private void ApplyInspectorLayout(ADXOlInspectorLayout layout)
        {
            // The flag is held only while the layout is swapped and is cleared before the controls
            // are refreshed.
            isChangingFormLocation = true;

            // First throws if no forms item matches IsMailFormItem.
            var form = Form.FormsManager.Items.OfType<AddinExpress.OL.ADXOlFormsCollectionItem>().First(IsMailFormItem);

            // Applying the current layout again writes no setting, but the controls are still
            // refreshed.
            if (layout != form.InspectorLayout)
            {
                if (logger.IsEnabled(NLog.LogLevel.Trace))
                    logger.Log(NLog.LogLevel.Trace, "Setting form layout to '" + layout);

                form.InspectorLayout = layout;
                SettingsService.SetSettingValue<string>(CONFIG_FormLocationString, layout.ToString());
            }

            isChangingFormLocation = false;
            UpdateInspectorControls();
        }
        #region Template Methods

        /// <summary>
        /// Pairs the current mail item with the message from BuildMailMessage. The form's culture
        /// and greeting form are applied before EmailService builds the model.
        /// </summary>
        private EmailTemplateModel BuildEmailTemplateModel(bool includeMessageId = true)
        {
            MailItem messageItem = MailItem;
            MailMessage mailMessage = BuildMailMessage();

            mailMessage.Culture = culture;

            EmailTemplateModel emailTemplateModel = EmailService.CreateEmailTemplateModel(mailMessage, true, true, greetingForm);

            emailTemplateModel.MailItem = messageItem;

            return emailTemplateModel;
        }

        #endregion

        #region Word utilties

        /// <summary>
        /// Scans the words in order and remembers the index of the latest signature keyword. At the
        /// first word starting at or past the limit after a keyword has been seen, it returns that
        /// keyword's range. Example: keywords at words 5 and 12 with the limit reached at word 20
        /// give word 12. If the only keyword is word 25, past the limit, it is recorded there and
        /// returned at word 26. With no keyword, the result is null.
        /// </summary>
        private Word.Range FindLastMatchingWordRange(Word.Document document, int lastPossibleWordBeforeSignature)
        {
            Word.Words wordCollection = null;
            int? signatureStartIndex = null;
            int currentWordIndex = 1;
            Word.Range currentWord;

            try
            {
                wordCollection = document.Words;

                // Count is a COM property and is read again on every pass.
                for (; currentWordIndex <= wordCollection.Count; currentWordIndex += 1)
                {
                    currentWord = wordCollection[currentWordIndex];

                    if (currentWord.Start >= lastPossibleWordBeforeSignature)
                    {
                        if (signatureStartIndex != null)
                        {
                            if (currentWord != null)
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(currentWord);

                            // The returned Range is a new COM object that this method does not
                            // release; the caller holds it.
                            return wordCollection[signatureStartIndex.Value];
                        }
                    }

                    if (Common.IsSignatureKeyword(currentWord.Text))
                        signatureStartIndex = currentWordIndex;

                    // Each word range is released per iteration, so the loop never holds one
                    // reference per word.
                    if (currentWord != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(currentWord);
                }

                if (signatureStartIndex != null)
                    return wordCollection[signatureStartIndex.Value];

                return null;
            }
            finally
            {
                if (wordCollection != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wordCollection);
            }
        }

        #endregion

        private void BringInspectorWindowToFront()
        {
            Microsoft.Office.Interop.Outlook.Inspector inspector = GetInspector();
            if (inspector != null)
            {
                // A zero handle means no Outlook window was found, so activation is skipped.
                IntPtr windowHandle = AddinExpress.MSO.ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(inspector);
                if (windowHandle != IntPtr.Zero)
                    WinAPI.SetActiveWindow(windowHandle);
            }
        }

        private void FormLocationMenuItem_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Ignores check changes raised by this handler's own updates to IsChecked.
            if (isSyncingLocationChecks)
                return;

            if (sender == FormLocationTopMenuItem)
                ApplyInspectorLayout(ADXOlInspectorLayout.TopSubpane);
            if (sender == FormLocationBottomMenuItem)
                ApplyInspectorLayout(ADXOlInspectorLayout.BottomSubpane);

            // While set, the flag makes the other item's Unchecked handler return early instead of
            // checking it again.
            isSyncingLocationChecks = true;

            if (sender == FormLocationTopMenuItem)
                FormLocationBottomMenuItem.IsChecked = false;
            if (sender == FormLocationBottomMenuItem)
                FormLocationTopMenuItem.IsChecked = false;

            isSyncingLocationChecks = false;
        }

        /// <summary>
        /// Unchecking an item checks the other one, so the menu cannot be left with both cleared.
        /// </summary>
        private void FormLocationMenuItem_OnUncheckedChanged(object sender, RoutedEventArgs e)
        {
            if (isSyncingLocationChecks)
                return;

            if (sender == FormLocationTopMenuItem)
                FormLocationBottomMenuItem.IsChecked = true;
            if (sender == FormLocationBottomMenuItem)
                FormLocationTopMenuItem.IsChecked = true;
        }

        private string GetTemplateBody(long emailTemplatedId)
        {
            using (IDatabaseContext context = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                // First throws when no template has this id. The body comes from the first
                // variant, or is null when the template has no variants.
                var emailTemplate = context.EmailTemplates.First(x => x.Id == emailTemplatedId);
                return emailTemplate.EmailTemplateVariants.Select(v => v.Body).FirstOrDefault();
            }
        }
    }
}
