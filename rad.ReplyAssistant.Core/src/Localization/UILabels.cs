namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Keys of the string table for the labels of the gender editor.
    /// </summary>
    public static class UILabels
    {
        public const string GenderEditor_NotSpecified = "GenderEditor_NotSpecified";
        public const string GenderEditor_Male = "GenderEditor_Male";
        public const string GenderEditor_Female = "GenderEditor_Female";
    }

    /// <summary>
    /// The string tables a LocString can import its texts from.
    /// </summary>
    public static class LocDictionaries
    {
        public static ReplyAssistantLocalization UI
        {
            get { return LocalizationManager.Manager; }
        }
    }
}
