namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Keys of the string table for the template editor's sample texts and messages, used as
    /// Localization.Localization.TEXT_*.
    /// </summary>
    public static class Localization
    {
        public const string TEXT_EMAIL_DEFAULT_GREETING = "TEXT_EMAIL_DEFAULT_GREETING";
        public const string TEXT_EMAIL_EXAMPLE_3 = "TEXT_EMAIL_EXAMPLE_3";
        public const string TEXT_EMAIL_EXAMPLE_3_SUBJECT = "TEXT_EMAIL_EXAMPLE_3_SUBJECT";
        public const string TEXT_EXAMPLE_EMAIL = "TEXT_EXAMPLE_EMAIL";
        public const string TEXT_MORNING = "TEXT_MORNING";
        public const string TEXT_EVENING = "TEXT_EVENING";
        public const string TEXT_NIGHT = "TEXT_NIGHT";
        public const string TEXT_EXAMPLE_ORGANISATION = "TEXT_EXAMPLE_ORGANISATION";
        public const string TEXT_NO_VARIANTS_NARRATIVE = "TEXT_NO_VARIANTS_NARRATIVE";
        public const string TEXT_SYNTAX_ERROR_NARRATIVE = "TEXT_SYNTAX_ERROR_NARRATIVE";
    }
}
