using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Set by EmailAnalyzer.GetMessageIdFromMailMessage from the fields above.
        /// </summary>
        public string MessageId { get; set; }
        /// <summary>
        /// The addresses a reply goes to, as EmailAnalyzer.GetRecipients gives them.
        /// </summary>
        public List<string> Recipients { get; set; }
    }
}
