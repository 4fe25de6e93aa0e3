namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// Stored as short: PlainText is 0 and Html is 1.
    /// </summary>
    public enum TextFormat : short
    {
        PlainText,
        Html
    }
}
