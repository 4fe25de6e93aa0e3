namespace rad.ReplyAssistant.Core.UI.Settings
{
    /// <summary>
    /// The kind of salutation profile: fixed texts, or texts chosen by the time of day.
    /// </summary>
    public enum ProfileCategory
    {
        Standard,
        Temporal
    }
}
