namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Gives a LocString's text, formatted with the arguments when there are any.
    /// </summary>
    public static class LOC
    {
        public static string Get(LocString locString, params object[] arguments)
        {
            return locString.LocalizedString(arguments);
        }
    }
}
