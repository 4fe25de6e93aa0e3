namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    /// <summary>
    /// Where the bulk send assistant takes its recipients from: the Outlook address book, an
    /// address on the internet, or a file of one of three kinds.
    /// </summary>
    public enum BulkSendMailRecipientsSource
    {
        Outlook,
        Internet,
        CommaSeparatedValuesFile,
        ExcelFile,
        PlainTextFile
    }
}
