namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// Stored as short: PlainText is 0, Html is 1 and RichText is 2.
    /// </summary>
    public enum TextFormat : short
    {
        PlainText,
        Html,
        RichText
    }
}
