/*
 * Backs a bulk-mail window: it holds the recipient list, data-source settings, preview text and
 * send progress, and raises a change notification for each bindable value so the view stays in
 * step. Sending runs on a BackgroundWorker whose DoWork handler calls SendMails and passes any
 * exception to AsyncErrorHandler. Picking another recipient or language calls UpdatePreview. Image
 * attachments of MailItem are copied to temporary files and recorded in linkMap under their
 * attachment file names. Services come from Unity through the [Dependency] properties.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using HtmlAgilityPack;
using Microsoft.Office.Interop.Outlook;
using Unity;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Model;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Attachments = Microsoft.Office.Interop.Outlook.Attachments;
using Exception = System.Exception;
using ListBox = System.Windows.Controls.ListBox;
using Point = System.Windows.Point;

#endregion

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    public partial class BulkSendMailWindowModel : ViewModel
    {
        /// <summary>
        /// Static, so every instance of the window model writes to one logger.
        /// </summary>
        private static readonly Logger log = LogManager.GetLogger(typeof(BulkSendMailWindowModel));

        /// <summary>
        /// An ObservableCollection, so a bound list sees each added or removed recipient; the
        /// Recipients property exposes this same instance.
        /// </summary>
        private readonly ObservableCollection<BulkSendMailRecipient> recipients;

        /// <summary>
        ///     Dictionary: Attachment file name -> Temporarily saved image file path
        /// </summary>
        private readonly Dictionary<string, string> linkMap;

        /// <summary>
        /// Created once in the constructor and reused; cancellation is enabled on it.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker;

        private int lastErrorCode;
        private string busyContent;
        private string csvDelimiter;
        private string currentPreviewMailBody;
        private string currentPreviewMailSubject;
        private string currentPreviewMailTo;
        private BulkSendMailRecipient currentRecipient;
        private int currentStep;
        private Dispatcher dispatcher;
        private EmailAnalyzer emailAnalyzer;
        private EmailService emailService;
        private TemplateService templateService;
        private string fileSourcePath;
        private string fileSourceType;
        private string internetSourceType;
        private string internetSourceUrl;
        private bool isBusy;
        private bool isSendingEmails;
        private string language;
        private MailItem mailItem;
        private int numberOfRecipients;
        private int numberOfSentMails;
        private string tempFolderPath;
        private string lastErrorMessage;
        private string selectedSheetName;
        private OfficeHelper officeHelper;
        private Application outlookApplication;

        #region constructor

        /// <summary>
        /// Only the collections and the worker are built here; the [Dependency] services are still
        /// null inside the constructor, because Unity sets injected properties after construction.
        /// </summary>
        public BulkSendMailWindowModel()
        {
            linkMap = new Dictionary<string, string>();
            recipients = new ObservableCollection<BulkSendMailRecipient>();

            backgroundWorker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };
            // Attached once, so each RunWorkerAsync call runs OnDoWork on a thread-pool thread,
            // not on the UI thread.
            backgroundWorker.DoWork += this.OnDoWork;
        }

        /// <summary>
        /// Catching here hands any failure of SendMails to AsyncErrorHandler.
        /// Environment.StackTrace is the worker thread's stack at the catch, not the exception's
        /// own trace.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.SendMails();
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(Environment.StackTrace, ex);
            }
        }

        #endregion

        #region other methods

        /// <summary>
        /// MailItem must be set before this is called, since the first step reads its Attachments.
        /// For example, with photo.png, notes.txt and logo.jpg attached, and ".png" and ".jpg"
        /// listed in Constants.ImageFileExtensions, two temporary files are written and linkMap
        /// gets two entries.
        /// </summary>
        private void SaveImageAttachments()
        {
            Attachments attachments = null;

            try
            {
                attachments = this.MailItem.Attachments;
                // Outlook collections are indexed from 1 through Count inclusive, so the loop
                // bounds are 1 and Count.
                for (var i = 1; i <= attachments.Count; i++)
                {
                    Attachment attachment = null;

                    try
                    {
                        attachment = attachments[i];

                        // Attachments without a file name cannot be keyed in linkMap. The continue
                        // still passes through the finally block, so the COM object is released.
                        if (string.IsNullOrWhiteSpace(attachment.FileName))
                        {
                            continue;
                        }

                        // Path.GetExtension keeps the leading dot, for example ".png", and this
                        // form is what gets looked up in the extension list.
                        var fileExtension = Path.GetExtension(attachment.FileName);
                        if (Constants.ImageFileExtensions.Contains(fileExtension))
                        {
                            try
                            {
                                // GetTempFileName creates a file and returns its name. Appending
                                // the extension gives a new path, such as tmp1A2.tmp.png, so the
                                // saved image keeps its type suffix.
                                var tempFileName = Path.GetTempFileName() + fileExtension;
                                attachment.SaveAsFile(tempFileName);
                                // Keys are attachment file names. A second attachment with the
                                // same name makes Add throw ArgumentException, which the catch
                                // below logs, and the first path stays in the map.
                                linkMap.Add(attachment.FileName, tempFileName);
                            }
                            catch (Exception ex)
                            {
                                // A failure to save one image is only logged, and the loop goes on
                                // with the next attachment.
                                if (log.IsWarnEnabled)
                                {
                                    log.WarnException("Error while trying to save image attachment", ex);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (attachment != null)
                        {
                            // Each attachment wrapper is released as soon as it has been handled,
                            // so Outlook holds no reference to it after this iteration.
                            Marshal.ReleaseComObject(attachment);
                        }
                    }
                }
            }
            finally
            {
                if (attachments != null)
                {
                    // The collection wrapper is released last, after all attachments obtained from
                    // it.
                    Marshal.ReleaseComObject(attachments);
                }
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Like the other notifying properties below, the setter raises PropertyChanged only when
        /// the new value differs, so setting the same value again causes no notification.
        /// </summary>
        public string BusyContent
        {
            get => busyContent;
            set
            {
                if (value != busyContent)
                {
                    busyContent = value;
                    OnPropertyChanged("BusyContent");
                }
            }
        }

        public string CsvDelimiter
        {
            get => csvDelimiter;
            set
            {
                if (value != csvDelimiter)
                {
                    csvDelimiter = value;
                    OnPropertyChanged("CsvDelimiter");
                }
            }
        }

        public string CurrentPreviewMailBody
        {
            get => currentPreviewMailBody;
            set
            {
                if (value != currentPreviewMailBody)
                {
                    currentPreviewMailBody = value;
                    OnPropertyChanged("CurrentPreviewMailBody");
                }
            }
        }

        public string CurrentPreviewMailSubject
        {
            get => currentPreviewMailSubject;
            set
            {
                if (value != currentPreviewMailSubject)
                {
                    currentPreviewMailSubject = value;
                    OnPropertyChanged("CurrentPreviewMailSubject");
                }
            }
        }

        public string CurrentPreviewMailTo
        {
            get => currentPreviewMailTo;
            set
            {
                if (value != currentPreviewMailTo)
                {
                    currentPreviewMailTo = value;
                    OnPropertyChanged("CurrentPreviewMailTo");
                }
            }
        }

        /// <summary>
        /// The comparison is by reference. UpdatePreview runs only when a different recipient is
        /// set, after the notification has gone out; setting the current recipient again does not
        /// refresh the preview.
        /// </summary>
        public BulkSendMailRecipient CurrentRecipient
        {
            get => currentRecipient;
            set
            {
                if (value != currentRecipient)
                {
                    currentRecipient = value;
                    OnPropertyChanged("CurrentRecipient");

                    this.UpdatePreview();
                }
            }
        }

        public int CurrentStep
        {
            get => currentStep;
            set
            {
                if (value != currentStep)
                {
                    currentStep = value;
                    OnPropertyChanged("CurrentStep");
                }
            }
        }

        /// <summary>
        /// A plain holder with no change notification; it is assigned from outside and never
        /// created here.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get => dispatcher;
            set => dispatcher = value;
        }

        /// <summary>
        /// Unity fills this on resolve through the container. If the model is built with new, it
        /// stays null.
        /// </summary>
        [Dependency]
        public EmailAnalyzer EmailAnalyzer
        {
            get => emailAnalyzer;
            set => emailAnalyzer = value;
        }

        [Dependency]
        public EmailService EmailService
        {
            get => emailService;
            set => emailService = value;
        }

        [Dependency]
        public TemplateService TemplateService
        {
            get => templateService;
            set => templateService = value;
        }

        public string FileSourcePath
        {
            get => fileSourcePath;
            set
            {
                if (value != fileSourcePath)
                {
                    fileSourcePath = value;
                    OnPropertyChanged("FileSourcePath");
                }
            }
        }

        public string FileSourceType
        {
            get => fileSourceType;
            set
            {
                if (value != fileSourceType)
                {
                    fileSourceType = value;
                    OnPropertyChanged("FileSourceType");
                }
            }
        }

        public string InternetSourceType
        {
            get => internetSourceType;
            set
            {
                if (value != internetSourceType)
                {
                    internetSourceType = value;
                    OnPropertyChanged("InternetSourceType");
                }
            }
        }

        public string InternetSourceUrl
        {
            get => internetSourceUrl;
            set
            {
                if (value != internetSourceUrl)
                {
                    internetSourceUrl = value;
                    OnPropertyChanged("InternetSourceUrl");
                }
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (value != isBusy)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        public bool IsSendingEmails
        {
            get => isSendingEmails;
            set
            {
                if (value != isSendingEmails)
                {
                    isSendingEmails = value;
                    OnPropertyChanged("IsSendingEmails");
                }
            }
        }

        /// <summary>
        /// Uses the expression form of OnPropertyChanged. As with CurrentRecipient, the preview is
        /// rebuilt only when the language actually changes.
        /// </summary>
        public string Language
        {
            get => language;
            set
            {
                if (value != language)
                {
                    language = value;
                    OnPropertyChanged(() => Language);

                    this.UpdatePreview();
                }
            }
        }

        /// <summary>
        /// A plain property with no notification. It is the mail whose attachments
        /// SaveImageAttachments reads.
        /// </summary>
        public MailItem MailItem
        {
            get => mailItem;
            set => mailItem = value;
        }

        public int NumberOfRecipients
        {
            get => numberOfRecipients;
            set
            {
                if (value != numberOfRecipients)
                {
                    numberOfRecipients = value;
                    OnPropertyChanged("NumberOfRecipients");
                }
            }
        }

        /// <summary>
        /// Raises a notification on every change, so the bound progress display follows each
        /// increment.
        /// </summary>
        public int NumberOfSentMails
        {
            get => numberOfSentMails;
            set
            {
                if (value != numberOfSentMails)
                {
                    numberOfSentMails = value;
                    OnPropertyChanged("NumberOfSentMails");
                }
            }
        }

        [Dependency]
        public OfficeHelper OfficeHelper
        {
            get => officeHelper;
            set => officeHelper = value;
        }

        /// <summary>
        /// Application here is the Outlook interop type, through the
        /// Microsoft.Office.Interop.Outlook import.
        /// </summary>
        [Dependency]
        public Application OutlookApplication
        {
            get => outlookApplication;
            set => outlookApplication = value;
        }

        /// <summary>
        /// Read-only only as a reference: callers can add or remove recipients, but they cannot
        /// swap the collection for another one.
        /// </summary>
        public ObservableCollection<BulkSendMailRecipient> Recipients => recipients;

        #endregion
    }
}
