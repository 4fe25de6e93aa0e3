using System;
using System.Globalization;

namespace rad.ReplyAssistant.Core.Model
{
    public class MailMessage
    {
        public MailMessage()
        {
        }

        public CultureInfo Culture { get; set; }
        public string FromName { get; set; }
        public string FromEmailAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Null when the received date is not known.
        /// </summary>
        public DateTime? ReceivedDate { get; set; }
    }
}
