/*
 * Treats a mail item as new, rather than part of a conversation, when its ConversationIndex is
 * null.
 */
using Microsoft.Office.Interop.Outlook;

namespace rad.ReplyAssistant.Core.Extensions
{
    public static class MailItemExtensions
    {
        public static bool IsNewMail(this MailItem mailItem)
        {
            return mailItem.ConversationIndex == null;
        }
    }
}
