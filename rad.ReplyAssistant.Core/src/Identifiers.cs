namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Indices into the add-in's 256-colour image list (AddinModule.Images256).
    /// </summary>
    public static class ImageNames
    {
        public const int FolderIcon = 0;
        public const int DocumentIcon = 2;
        public const int GlobeIcon = 9;
        public const int ArrowRefreshIcon = 11;
        public const int TargetIcon = 12;
    }

    public static class WindowIdentifiers
    {
        public const string MainWindow = "MainWindow";
    }

    public static class AddinGlobals
    {
        public const string ADDIN_NAME = "Reply Assistant";
    }

    public static class ComponentIds
    {
        /// <summary>
        /// Prefix of the ribbon ids given to controls created at run time.
        /// </summary>
        public const string AutoIdPrefix = "ReplyAssistantAuto";
    }

    public static class GlobalEmailTemplateFieldNames
    {
        public const string Field_Date = "Date";
    }
}
