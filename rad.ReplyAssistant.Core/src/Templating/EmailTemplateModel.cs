using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating.Fields;
using MsOutlook = Microsoft.Office.Interop.Outlook;

namespace rad.ReplyAssistant.Core.Templating
{
    /// <summary>
    /// Input for rendering a reply. It holds a COM mail item, so dispose it when rendering is done.
    /// </summary>
    public class EmailTemplateModel : IDisposable
    {
        private readonly Dictionary<string, object> _additionalValues;
        private readonly List<TemplateField> _fields = new List<TemplateField>();
        private string _closing;
        private CultureInfo _culture;
        private GreetingForm _greetingForm;
        private bool _ignoreGreetingFormPreference = false;
        private bool _isInDesignMode;
        private bool _isToNameDetected;
        private MsOutlook.MailItem _mailItem;
        private DateTime? _mailReceivedDate;
        private string _salutation;
        private string _subject;
        private string _toEmailAddress;
        private string _toFirstname;
        private string _toFullname;
        private Gender _toGender;
        private string _toLastname;

        /// <summary>
        /// ReceivedDate starts at the local time of construction rather than null, until a caller
        /// assigns the mail's own date.
        /// </summary>
        public EmailTemplateModel()
        {
            ReceivedDate = DateTime.Now;
            _additionalValues = new Dictionary<string, object>();
        }

        public Dictionary<string, object> AdditionalValues { get { return _additionalValues; } }

        /// <summary>
        /// The addressee as a contact, made anew from the name fields on every read, so it is
        /// never null. A full name set on the model wins over the one the contact composes.
        /// </summary>
        public Contact ActiveContact
        {
            get
            {
                var contact = new Contact(Title, Firstname, Lastname, Gender) { EmailAddress = MailReceiverAddress };
                if (!string.IsNullOrEmpty(Fullname))
                    contact.Fullname = Fullname;
                return contact;
            }
        }

        /// <summary>
        /// Whether templates greet by the time of day, and the texts for it: the current one and
        /// those for the morning, the evening and the night.
        /// </summary>
        public bool GreetingEnabled { get; set; }
        public string GreetingTime { get; set; }
        public string GreetingTimeMorning { get; set; }
        public string GreetingTimeEvening { get; set; }
        public string GreetingTimeNight { get; set; }

        public string Company { get; set; }

        /// <summary>
        /// The date templates see as $date: the time the model was made, unless set otherwise.
        /// </summary>
        public DateTime CurrentDate { get; set; } = DateTime.Now;

        public bool IsContactKnown { get; set; }

        /// <summary>
        /// A read-only model (such as the sample model the template editor checks with) adds no
        /// attachments, and the template directives leave the mail alone.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The body of the mail that is answered.
        /// </summary>
        public string MailBody { get; set; }

        public string Title { get; set; }

        #region Context objects

        // Further objects the template context holds: $response, $reply, _response and _mail
        // (Replies), _outlook, $html, $esc and $list. Whoever builds the model sets them; an
        // unset one renders blank.
        public object EscTool { get; set; }
        public object Html { get; set; }
        public object Outlook { get; set; }
        public object Replies { get; set; }
        public object Reply { get; set; }
        public object Response { get; set; }
        public object ValuesByList { get; set; }

        #endregion

        public string Closing
        {
            get { return _closing; }

            set { _closing = value; }
        }

        public CultureInfo CultureId
        {
            get { return _culture; }

            set { _culture = value; }
        }

        public List<TemplateField> Fields { get { return _fields; } }

        public GreetingForm GreetingForm
        {
            get { return _greetingForm; }
            set { _greetingForm = value; }
        }

        public bool IgnoreGreetingFormPreference
        {
            get { return _ignoreGreetingFormPreference; }
            set { _ignoreGreetingFormPreference = value; }
        }

        public bool IsInDesignMode
        {
            get { return _isInDesignMode; }
            set { _isInDesignMode = value; }
        }

        public bool IsNameKnown
        {
            get { return _isToNameDetected; }
            set { _isToNameDetected = value; }
        }

        public MsOutlook.MailItem MailItem
        {
            get { return _mailItem; }

            set { _mailItem = value; }
        }

        public DateTime? ReceivedDate
        {
            get { return _mailReceivedDate; }
            set { _mailReceivedDate = value; }
        }

        public string Salutation
        {
            get { return _salutation; }

            set { _salutation = value; }
        }

        public string MailSubject { get { return _subject; } set { _subject = value; } }

        public string MailReceiverAddress
        {
            get { return _toEmailAddress; }

            set { _toEmailAddress = value; }
        }

        public string Firstname
        {
            get { return _toFirstname; }

            set { _toFirstname = value; }
        }

        public string Fullname
        {
            get { return _toFullname; }

            set { _toFullname = value; }
        }

        public Gender Gender
        {
            get { return _toGender; }
            set { _toGender = value; }
        }

        public string Lastname
        {
            get { return _toLastname; }

            set { _toLastname = value; }
        }

        /// <summary>
        /// Releases the COM reference held for MailItem. The property keeps returning that object,
        /// so it must not be used after this call.
        /// </summary>
        public void Dispose()
        {
            if (MailItem != null)
            {
                Marshal.ReleaseComObject(MailItem);
            }
        }

        /// <summary>
        /// Fields stay unique by runtime type. If a field of the same type is already present, the
        /// new one is dropped even when its settings differ, so the first one added wins.
        /// </summary>
        internal void AddFieldIfMissing(TemplateField field)
        {
            if (_fields.None(existingField => existingField.GetType() == field.GetType()))
            {
                _fields.Add(field);
            }
        }

        /// <summary>
        /// The indexer overwrites an existing entry where Add would throw, and a null key throws
        /// ArgumentNullException.
        /// </summary>
        internal void SetAdditionalValue(string key, object value)
        {
            _additionalValues[key] = value;
        }
    }
}
