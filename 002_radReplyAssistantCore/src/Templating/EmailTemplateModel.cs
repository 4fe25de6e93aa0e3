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

        public string Closing
        {
            get { return _closing; }

            set { _closing = value; }
        }

        public CultureInfo Culture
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

        public bool IsToNameDetected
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

        public string Subject { get { return _subject; } set { _subject = value; } }

        public string ToEmailAddress
        {
            get { return _toEmailAddress; }

            set { _toEmailAddress = value; }
        }

        public string ToFirstname
        {
            get { return _toFirstname; }

            set { _toFirstname = value; }
        }

        public string ToFullname
        {
            get { return _toFullname; }

            set { _toFullname = value; }
        }

        public Gender ToGender
        {
            get { return _toGender; }
            set { _toGender = value; }
        }

        public string ToLastname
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
