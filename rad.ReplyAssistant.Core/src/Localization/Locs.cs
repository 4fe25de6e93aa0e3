namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Keys of the string table for greeting forms and genders.
    /// </summary>
    public static class Locs
    {
        public const string General_Unknown = "General_Unknown";
        public const string GreetingForm_Formal = "GreetingForm_Formal";
        public const string GreetingForm_Informal = "GreetingForm_Informal";
        public const string Gender_Unknown = "Gender_Unknown";
        public const string Gender_Female = "Gender_Female";
        public const string Gender_Male = "Gender_Male";
    }

    /// <summary>
    /// The contexts a text is used in, noted with LocString.When.
    /// </summary>
    public static class LocContexts
    {
        public const string Formality = "Formality";
        public const string Gender = "Gender";
    }
}
