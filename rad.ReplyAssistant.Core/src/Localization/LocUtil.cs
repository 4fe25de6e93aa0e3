namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Creates LocStrings and gives their text, formatted with the arguments when there are any.
    /// </summary>
    public static class LocUtil
    {
        public static LocString CreateKey()
        {
            return new LocString();
        }

        public static string GetLocalizedContent(LocString locString, params object[] arguments)
        {
            return locString.LocalizedString(arguments);
        }
    }
}
