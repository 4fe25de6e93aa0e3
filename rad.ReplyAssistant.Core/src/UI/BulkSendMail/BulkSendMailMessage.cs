/*
 * Holds the values for one outgoing message: recipient, subject, a plain body, an HTML body and a
 * TextFormat value. Each property reads or writes its own backing field unchanged, with no
 * validation, so null or empty values are stored as given.
 */
namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    using rad.ReplyAssistant.Core.Database;

    public class BulkSendMailMessage
    {
        private string _to;
        private string _body;
        private string _bodyHtml;
        private TextFormat _bodyFormat;
        private string _subject;

        /// <summary>
        /// Kept as one string; nothing here splits or checks addresses.
        /// </summary>
        public string To
        {
            get
            {
                return this._to;
            }
            set
            {
                this._to = value;
            }
        }

        public string Body
        {
            get
            {
                return this._body;
            }
            set
            {
                this._body = value;
            }
        }
        /// <summary>
        /// Body and BodyHtml are stored separately; setting one leaves the other untouched.
        /// </summary>
        public string BodyHtml
        {
            get
            {
                return this._bodyHtml;
            }
            set
            {
                this._bodyHtml = value;
            }
        }

        /// <summary>
        /// Nothing here ties this value to which body field is filled in.
        /// </summary>
        public TextFormat BodyFormat
        {
            get
            {
                return this._bodyFormat;
            }
            set
            {
                this._bodyFormat = value;
            }
        }

        public string Subject
        {
            get
            {
                return this._subject;
            }
            set
            {
                this._subject = value;
            }
        }
    }
}
