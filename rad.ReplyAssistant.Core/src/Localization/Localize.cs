namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Creates the LocString of a caption or message, whose texts the caller sets.
    /// </summary>
    public static class Localize
    {
        public static LocString Caption()
        {
            return new LocString();
        }
    }
}
