using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Microsoft.Office.Interop.Outlook;
using Unity;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.UI.Model;
using Action = System.Action;
using RadGridView = Telerik.Windows.Controls.RadGridView;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    /// <summary>
    /// The members BulkSendMailWindow calls: the recipient sources, the grids, sending and
    /// cancelling, and the window's requests.
    /// </summary>
    public partial class BulkSendMailWindowModel
    {
        private readonly HashSet<string> requestedActions = new HashSet<string>();
        private readonly HashSet<string> threadedActions = new HashSet<string>();
        private BulkSendMailRecipientsSource recipientsSource;
        private BulkSendMailRecipientsSource contactsSource;
        private BulkSendMailLayout selectedLayout = new BulkSendMailLayout();
        private NameHelper nameHelper;
        private string progressText;
        private string targetWindow;

        #region window actions

        /// <summary>
        /// Prepares the assistant for the master mail: its images are saved for the preview. The
        /// name identifies the window and is only logged.
        /// </summary>
        public void Load(string name)
        {
            log.Debug("Loading " + name);
            SaveImageAttachments();
        }

        /// <summary>
        /// Deletes the images saved for the preview.
        /// </summary>
        public void Close()
        {
            foreach (var path in linkMap.Values)
            {
                File.Delete(path);
            }
            linkMap.Clear();
        }

        /// <summary>
        /// True while mails are being sent; the window then cancels instead of closing. Once
        /// OnSendingFinished has run it is false, although the worker may still be busy.
        /// </summary>
        public bool CanCancel()
        {
            return IsSendingEmails;
        }

        /// <summary>
        /// Asks the send loop to stop; it stops before the next mail (see SendMails).
        /// </summary>
        public void Cancel()
        {
            backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// The window handles this action; the model raises only actions added here.
        /// </summary>
        public void AddRequestedAction(string actionName)
        {
            requestedActions.Add(actionName);
        }

        /// <summary>
        /// This action runs on the worker thread. For ViewModelAction.CommitSend the mails are
        /// sent by the background worker; without it StartBulkSend sends on the caller's thread.
        /// </summary>
        public void SetThreadingOptions(string actionName)
        {
            threadedActions.Add(actionName);
        }

        /// <summary>
        /// Runs on the dispatcher after the send loop. A run that was not cancelled closes the
        /// window when it asked for Close.
        /// </summary>
        private void OnSendingFinished(bool completed)
        {
            IsSendingEmails = false;
            if (completed && requestedActions.Contains(ViewModelAction.Close))
            {
                OnActionRequested(ViewModelAction.Close);
            }
        }

        /// <summary>
        /// Runs the action on the dispatcher's thread and waits for it, as Dispatcher.Invoke(Action)
        /// does (priority Send): at once when the caller is already on that thread, otherwise
        /// through the dispatcher.
        /// </summary>
        private void InvokeOnDispatcher(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Send, action);
            }
        }

        /// <summary>
        /// The language of the messages (see BuildRecipientMessage) follows the add-in's language.
        /// </summary>
        public void UpdateGlobalizationProperties()
        {
            Language = LocalizationManager.Current.CurrentCulture.Name;
        }

        #endregion

        #region recipients

        public void FillRecipientsGridView(RadGridView gridView)
        {
            gridView.ItemsSource = recipients;
        }

        /// <summary>
        /// The preview grid lists the same recipients; the selected one is previewed.
        /// </summary>
        public void FillTestRecipientsGridView(RadGridView gridView)
        {
            gridView.ItemsSource = recipients;
            gridView.SelectionChanged += (sender, e) => CurrentRecipient = gridView.SelectedItem as BulkSendMailRecipient;
        }

        /// <summary>
        /// Recipients read from a file or the internet stand for their source; they are changed
        /// there, not removed one by one.
        /// </summary>
        public bool RecipientsAreImported()
        {
            return RecipientsSource != BulkSendMailRecipientsSource.Outlook;
        }

        /// <summary>
        /// Recipients bound to an internet source take no recipients added by hand.
        /// </summary>
        public bool RecipientsAreDatabound()
        {
            return RecipientsSource == BulkSendMailRecipientsSource.Internet;
        }

        /// <summary>
        /// Runs one of the AddRecipientsFrom… methods on a worker thread while the window shows
        /// it is busy; an error is shown to the user.
        /// </summary>
        public void DoAddRecipientsAction(Action addRecipientsAction)
        {
            LoadRecipients(addRecipientsAction, true);
        }

        /// <summary>
        /// The people the master mail is addressed to, with names and gender from their Outlook
        /// contacts.
        /// </summary>
        public void AddRecipientsFromOutlookContacts()
        {
            var recipientList = new List<BulkSendMailRecipient>();
            Recipients mailRecipients = MailItem.Recipients;
            try
            {
                for (var i = 1; i <= mailRecipients.Count; i++)
                {
                    recipientList.Add(CreateRecipient(mailRecipients[i].AddressEntry));
                }
            }
            finally
            {
                Marshal.ReleaseComObject(mailRecipients);
            }
            ProcessRecipients(recipientList);
        }

        /// <summary>
        /// A plain text file holds the XML of recipients (see ParseRecipientsXml); the other files
        /// are read as spreadsheets (see ReadRecipients).
        /// </summary>
        public void AddRecipientsFromFile()
        {
            if (RecipientsSource == BulkSendMailRecipientsSource.PlainTextFile)
            {
                ParseRecipientsXml(File.ReadAllText(FileSourcePath));
            }
            else
            {
                ReadRecipients(new FlexCel.XlsAdapter.XlsFile(FileSourcePath));
            }
        }

        /// <summary>
        /// The XML of recipients (see ParseRecipientsXml) at InternetSourceUrl.
        /// </summary>
        public void AddRecipientsFromInternetSource()
        {
            using (var webClient = new WebClient())
            {
                ParseRecipientsXml(webClient.DownloadString(InternetSourceUrl));
            }
        }

        /// <summary>
        /// The XML of recipients on the clipboard, which is read on the dispatcher's (STA) thread.
        /// </summary>
        public void AddRecipientsFromClipboard()
        {
            var clipboardReader = new ClipboardReader();
            InvokeOnDispatcher(new Action(clipboardReader.ReadClipboard));
            if (clipboardReader.clipboardText != null)
            {
                ParseRecipientsXml(clipboardReader.clipboardText);
            }
        }

        #endregion

        #region properties

        public BulkSendMailRecipientsSource RecipientsSource
        {
            get => recipientsSource;
            set
            {
                if (value != recipientsSource)
                {
                    recipientsSource = value;
                    OnPropertyChanged("RecipientsSource");
                }
            }
        }

        public BulkSendMailRecipientsSource ContactsSource
        {
            get => contactsSource;
            set => contactsSource = value;
        }

        /// <summary>
        /// The file name extensions the file chooser offers for RecipientsSource.
        /// </summary>
        public string[] RecipientsFileAllowedExtensions
        {
            get
            {
                switch (RecipientsSource)
                {
                    case BulkSendMailRecipientsSource.CommaSeparatedValuesFile:
                        return new[] { ".csv" };
                    case BulkSendMailRecipientsSource.ExcelFile:
                        return new[] { ".xls", ".xlsx" };
                    case BulkSendMailRecipientsSource.PlainTextFile:
                        return new[] { ".txt", ".xml" };
                    default:
                        return new string[0];
                }
            }
        }

        /// <summary>
        /// "n of m sent", set after each mail.
        /// </summary>
        public string ProgressText
        {
            get => progressText;
            set
            {
                if (value != progressText)
                {
                    progressText = value;
                    OnPropertyChanged("ProgressText");
                }
            }
        }

        /// <summary>
        /// The HTML header and the text put around a message's body; empty unless set.
        /// </summary>
        public BulkSendMailLayout SelectedLayout
        {
            get => selectedLayout;
            set => selectedLayout = value;
        }

        public string TargetWindow
        {
            get => targetWindow;
            set => targetWindow = value;
        }

        [Dependency]
        public NameHelper NameHelper
        {
            get => nameHelper;
            set => nameHelper = value;
        }

        #endregion
    }
}
