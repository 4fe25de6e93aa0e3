namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Key-based front-end of the string table (keys UI_EnterToken_*).
    /// </summary>
    public static class Localizer
    {
        /// <summary>
        /// The key's text in the current culture, else the fallback culture, else the key.
        /// </summary>
        public static string Get(string key)
        {
            return LocalizationManager.Manager.GetString(key);
        }
    }
}
