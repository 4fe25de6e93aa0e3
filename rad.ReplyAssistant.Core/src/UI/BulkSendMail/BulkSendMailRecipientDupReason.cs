namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    /// <summary>
    /// Why a recipient's address counts as a duplicate (see BulkSendMailWindowModel.ProcessRecipients).
    /// </summary>
    public enum BulkSendMailRecipientDupReason
    {
        None,
        DuplicatesWithDifferentContactIDs,
        ExternalWithExistingInternalContactID,
        DuplicatesWithSameContactIDs
    }
}
