/*
 * Sends a personalised copy of the source Outlook mail to each recipient, builds the on-screen
 * preview for the current recipient, and reads header and cell text from a FlexCel spreadsheet.
 * StartBulkSend resets the progress counters and then runs SendMails, either on the background
 * worker or on the calling thread. SendMails changes UI state only through InvokeOnDispatcher: it
 * sets the busy flag, reports progress after each sent mail and calls OnSendingFinished once at
 * the end. The preview and the send path both use BuildRecipientMessage, so the preview shows the
 * same merged subject and body that is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Microsoft.Office.Interop.Outlook;
using Licensing;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Model;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;
using Action = System.Action;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    /// <summary>
    /// Represents the view model of the <see cref="BulkSendMailWindow"/>.
    /// </summary>
    public partial class BulkSendMailWindowModel : ViewModel
    {
        #region Private methods

        /// <summary>
        /// Only row 1 is searched, from column 1 to the last used column of that row, comparing the
        /// formatted, trimmed cell text without regard to case. The first match wins and its
        /// 1-based index is returned; empty header cells are skipped. For example, headers "Email",
        /// "Name" and the property "name" give 2, while a missing header gives null.
        /// </summary>
        private int? FindColumnIndex(XlsFile xlsData, string property)
        {
            for (int i = 1; i <= xlsData.ColCountInRow(1); i++)
            {
                string header = GetCellText(xlsData, 1, i);

                if (!string.IsNullOrEmpty(header))
                {
                    if (header.Equals(property, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns what the spreadsheet displays rather than the raw value, because the value is
        /// formatted with the cell's own number format before it is trimmed. An empty cell gives
        /// null. The shared lastErrorCode field is overwritten by every call, and the colour filled
        /// in by FormatValue is discarded.
        /// </summary>
        private string GetCellText(XlsFile xlsData, int rowIndex, int colIndex)
        {
            object value = xlsData.GetCellValue(rowIndex, colIndex, ref lastErrorCode);
            if (value == null)
                return null;

            System.Drawing.Color color = System.Drawing.Color.Black;
            string format = xlsData.GetFormat(xlsData.GetCellFormat(rowIndex, colIndex)).Format;
            value = TFlxNumberFormat.FormatValue(value, format, ref color, xlsData).ToString();

            return value.ToString().Trim();
        }

        /// <summary>
        /// The address is always copied. Names and gender are filled only when the entry resolves
        /// to an Outlook contact, so an entry without a contact, or one whose GetContact call
        /// throws, still yields a recipient that has just its address.
        /// </summary>
        private BulkSendMailRecipient CreateRecipient(AddressEntry addressEntry)
        {
            ContactItem contact = null;

            try
            {
                BulkSendMailRecipient resultRecipient = new BulkSendMailRecipient();
                resultRecipient.MailAddress = addressEntry.Address;

                try
                {
                    contact = addressEntry.GetContact();
                }
                catch (Exception)
                {
                    // Guess we're just gonna ignore this
                }

                if (contact != null)
                {
                    resultRecipient.Firstname = contact.FirstName;
                    resultRecipient.Lastname = contact.LastName;
                    resultRecipient.Fullname = contact.FullName;
                    // An unspecified gender falls back to detection from the first name.
                    // Any other enum value throws, and the finally block still releases the
                    // contact.
                    switch (contact.Gender)
                    {
                        case OlGender.olUnspecified:
                            resultRecipient.Gender = NameHelper
                                .GetGender(resultRecipient.Firstname);
                            break;
                        case OlGender.olFemale:
                            resultRecipient.Gender = Gender.Female;
                            break;
                        case OlGender.olMale:
                            resultRecipient.Gender = Gender.Male;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return resultRecipient;
            }
            finally
            {
                if (contact != null) // Created with GetContact() - so we need to destroy this.
                    Marshal.ReleaseComObject(contact);
            }
        }

        /// <summary>
        /// Nothing here catches exceptions, so a failing copy or send stops the loop and the
        /// exception leaves SendMails after the current copy is released.
        /// </summary>
        private void SendMails()
        {
            MailItem outlookItem = null;

            // Since we need to change Properties of both the UI (current recipient, progress) and Outlook
            // objects (message being sent), we cannot invoke the complete method in the
            // UI thread. Each call, however, is wrapped in InvokeOnDispatcher.

            bool completed = true;

            InvokeOnDispatcher(new Action(SetBusyState));

            foreach (BulkSendMailRecipient recipient in recipients)
            {
                // Cancellation is checked at three points: before the message is built, after the
                // copy is filled but before Send, and after Send. A cancellation after Send skips
                // ReportCompletion, so that mail is not added to the progress count.
                if (backgroundWorker.CancellationPending) // See whether the process should be cancelled
                {
                    completed = false;
                    break;
                }

                // Process the mail recipient email including mail merge etc.
                BulkSendMailMessage msg = BuildRecipientMessage(recipient);

                // Create a copy of the source mail
                outlookItem = null;
                try
                {
                    // Each recipient gets a fresh copy of the source mail, so the source item
                    // itself is never changed or sent.
                    outlookItem = (MailItem)MailItem.Copy();

                    // Set mail details
                    outlookItem.Subject = msg.Subject;
                    outlookItem.Body = msg.Body;
                    outlookItem.HTMLBody = msg.BodyHtml;
                    outlookItem.To = recipient.MailAddress;

                    // Send mail
                    if (backgroundWorker.CancellationPending)
                    {
                        completed = false;
                        break;
                    }

                    outlookItem.Send();
                }
                finally
                {
                    // The finally block also runs when the break above leaves the loop, so a copy
                    // that was prepared but not sent is still released.
                    if (outlookItem != null)
                        Marshal.ReleaseComObject(outlookItem);
                }

                if (backgroundWorker.CancellationPending)
                {
                    completed = false;
                    break;
                }

                // Progress only advances after Send has returned without an exception.
                InvokeOnDispatcher(new Action(ReportCompletion));
            }

            // completed is false only when the loop stopped because of cancellation.
            InvokeOnDispatcher(new Action(() => OnSendingFinished(completed)));
        }

        /// <summary>
        /// Counters are reset before the worker starts so progress begins at zero of the full
        /// count. The window has the send run by the worker (SetThreadingOptions); otherwise it
        /// runs on the caller's thread.
        /// </summary>
        public void StartBulkSend()
        {
            NumberOfRecipients = recipients.Count;
            NumberOfSentMails = 0;
            if (threadedActions.Contains(ViewModelAction.CommitSend))
                backgroundWorker.RunWorkerAsync();
            else
                SendMails();
        }

        /// <summary>
        /// The full exception text, including the stack trace, is logged at Warn level, while the
        /// user sees only ex.Message inside the localized message. MessageBox.Show blocks until the
        /// dialog is closed.
        /// </summary>
        private void ShowError(Exception ex)
        {
            if (log.IsEnabled(NLog.LogLevel.Warn))
                log.Log(NLog.LogLevel.Warn,
                    "Error while sending bulk mails, error message: {0}", new object[] { ex.ToString() });

            LocString sb = Localize.Caption();
            sb.German = StringTable.ReadString(19530);
            sb.English = StringTable.ReadString(19986);
            // Format inserts the exception message into the localized text. The same variable is
            // then reused for the caption.
            var messageBoxText = sb.Format(ex.Message);
            sb = Localize.Caption();
            sb.German = StringTable.ReadString(20312);
            sb.English = StringTable.ReadString(20387);
            var captionText = sb.Value;
            MessageBox.Show(
                messageBoxText,
                captionText,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// With no current recipient, the To and Subject fields are cleared and the body shows a
        /// localized placeholder. Otherwise the fields are filled from the merged message.
        /// </summary>
        private void UpdatePreview()
        {
            if (this.currentRecipient == null)
            {
                this.CurrentPreviewMailTo = string.Empty;
                this.CurrentPreviewMailSubject = string.Empty;

                LocString ls = Localize.Caption();
                ls.German = StringTable.ReadString(20448);
                ls.English = StringTable.ReadString(20505);
                this.CurrentPreviewMailBody = ls.Value;

                return;
            }

            BulkSendMailMessage message = BuildRecipientMessage(this.currentRecipient);

            // When a full name is present, a localized format pattern combines the full name and
            // the address. Otherwise the bare address is shown.
            this.CurrentPreviewMailTo = string.IsNullOrEmpty(this.currentRecipient.Fullname)
                ? this.currentRecipient.MailAddress
                : string.Format(StringTable.ReadString(20560),
                    this.currentRecipient.Fullname, this.currentRecipient.MailAddress);
            this.CurrentPreviewMailSubject = message.Subject;

            switch (message.BodyFormat)
            {
                case Database.TextFormat.PlainText:
                    // In plain-text mode, the selected layout's TextContent is placed unchanged in
                    // front of the body, which is converted to HTML. If TextContent is empty, only
                    // the converted body is shown.
                    string text = this.SelectedLayout.TextContent;

                    if (!string.IsNullOrEmpty(text))
                    {
                        this.CurrentPreviewMailBody = string.Format("{0}{1}", text, HtmlTools.ConvertTextToHtml(message.Body));
                        return;
                    }

                    this.CurrentPreviewMailBody = HtmlTools.ConvertTextToHtml(message.Body);
                    return;
                case Database.TextFormat.Html:
                    string content = message.BodyHtml;
                    // Placeholder links of exactly this form are stripped first, so they never
                    // reach ReplaceLink. The lazy .*? in the pattern below stops at the first
                    // closing quote, so each href is matched separately.
                    content = content.Replace(@"href=""javascript:;""", string.Empty);

                    // Remove all (controlled) javascript links from the rest.
                    content = Regex.Replace(content, @"href=""javascript\:.*?""", ReplaceLink);
                    this.CurrentPreviewMailBody = content;

                    return;
                // Any TextFormat value other than PlainText or Html throws here.
                default:
                    throw new InvalidOperationException(
                        $"Unknown {nameof(Database.TextFormat)} '{message.BodyFormat}'.");
            }
        }

        /// <summary>
        /// The result depends only on whether a gender can be derived from the first name. The
        /// gender stored from the Outlook contact is not consulted.
        /// </summary>
        private bool IsRecipientSelected(BulkSendMailRecipient recipient)
        {
            return NameHelper.GetGender(recipient.Firstname) != Gender.Unknown;
        }

        private static string GetRecipientAddress(BulkSendMailRecipient recipient)
        {
            return recipient.MailAddress;
        }

        private void SetBusyState()
        {
            IsSendingEmails = true;
        }

        /// <summary>
        /// Runs on the UI thread through InvokeOnDispatcher. After the second of five mails, for
        /// example, the progress text is formatted with 2 and 5.
        /// </summary>
        private void ReportCompletion()
        {
            NumberOfSentMails = NumberOfSentMails + 1;

            LocString ls = Localize.Caption();
            ls.German = StringTable.ReadString(21119);
            ls.English = StringTable.ReadString(21182);
            ProgressText = ls.Format(numberOfSentMails, numberOfRecipients);
        }

        private string ReplaceLink(Match m)
        {
            string tempFilePath;
            if (linkMap.TryGetValue(m.Groups[ConstantTable.GetInt(2588)].Value, out tempFilePath))
                return string.Format(@"href=""{1}""", m.Groups[ConstantTable.GetInt(2592)].Value,
                    new Uri(tempFilePath, UriKind.Absolute).AbsoluteUri);

            return m.Value;
        }
        #endregion

        /// <summary>
        /// The WPF Clipboard must be used on an STA thread. The field keeps its previous value,
        /// initially null, when the clipboard holds no text.
        /// </summary>
        private sealed class ClipboardReader
        {
            public string clipboardText;

            public void ReadClipboard()
            {
                if (Clipboard.ContainsText())
                    clipboardText = Clipboard.GetText();
            }
        }

        /// <summary>
        /// The action runs, and any exception is shown through the owner's ShowError. Afterwards
        /// IsBusy is cleared on the owner's dispatcher in every case, whether the action succeeded
        /// or failed. Dispatcher.Invoke blocks until that reset has run.
        /// </summary>
        private sealed class CompletionCallback
        {
            public BulkSendMailWindowModel owner;
            public Action action;

            /// <summary>
            /// The state argument is accepted so the method fits callbacks that pass one, but it is
            /// not used.
            /// </summary>
            public void Invoke(object state)
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception ex)
                {
                    owner.ShowError(ex);
                }

                owner.Dispatcher.Invoke(new Action(ReleaseBusyState));
            }

            private void ReleaseBusyState()
            {
                owner.IsBusy = false;
            }
        }

        private sealed partial class RecipientSendState
        {
            /// <summary>
            /// These fields are public and are set by whoever creates the state; nothing here reads
            /// them.
            /// </summary>
            public BulkSendMailWindowModel owner;
            public IEnumerable<BulkSendMailRecipient> recipientList;
        }
    }
}
