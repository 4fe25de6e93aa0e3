/*
 * Holds an original mail item's entry id paired with a reply's conversation index; both strings
 * are set only by the constructor and never checked.
 */
namespace rad.ReplyAssistant.Core.Email
{
    public class MailItemReplyTracking
    {
        public MailItemReplyTracking(string originalMailItemEntryId, string replyMailItemConversationIndex)
        {
            OriginalMailItemEntryId = originalMailItemEntryId;
            ReplyMailItemConversationIndex = replyMailItemConversationIndex;
        }

        public string OriginalMailItemEntryId { get; private set; }

        public string ReplyMailItemConversationIndex { get; private set; }
    }
}
