/*
 * Keeps an in-memory list linking a reply's conversation index to the entry ID of the mail item it
 * answers, so the original can be looked up, checked or dropped later using only that index.
 */
using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core.Email
{
    public class MailItemTracker
    {
        private readonly List<MailItemReplyTracking> _trackedMailItems;

        public MailItemTracker()
        {
            _trackedMailItems = new List<MailItemReplyTracking>();
        }

        /// <summary>
        /// No check for an existing entry, so the same conversation index can be stored more than
        /// once.
        /// </summary>
        public void AddReplyTracking(string originalMailItemEntryId, string replyMailItemConversationIndex)
        {
            _trackedMailItems.Add(new MailItemReplyTracking(originalMailItemEntryId, replyMailItemConversationIndex));
        }

        public bool ExistsReplyTracking(string replyMailItemConversationIndex)
        {
            return _trackedMailItems.Any(d => d.ReplyMailItemConversationIndex == replyMailItemConversationIndex);
        }

        public string GetOriginalMailItemEntryId(string replyMailItemConversationIndex)
        {
            // With duplicates, the earliest-added entry wins; no match yields null.
            MailItemReplyTracking replyTracking = _trackedMailItems.FirstOrDefault(d => d.ReplyMailItemConversationIndex == replyMailItemConversationIndex);
            return replyTracking != null ? replyTracking.OriginalMailItemEntryId : null;
        }

        public void RemoveReplyTracking(string replyMailItemConversationIndex)
        {
            // Deletes every matching entry, duplicates included; an unknown index changes nothing.
            _trackedMailItems.RemoveAll(d => d.ReplyMailItemConversationIndex == replyMailItemConversationIndex);
        }
    }
}
