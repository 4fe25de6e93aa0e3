using System.Runtime.CompilerServices;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Texts of the string table as properties named like their keys.
    /// </summary>
    public static class Strings
    {
        public static string SettingsWindow_LoadingSettings { get { return Get(); } }

        public static string Logging_Ui_WindowConstructed { get { return Get(); } }

        public static string Logging_Ui_Closed { get { return Get(); } }

        public static string Greeting_Form_Dear { get { return Get(); } }

        public static string Greeting_Form_Hello { get { return Get(); } }

        public static string ExportWindow_ExportFileFilter_Title { get { return Get(); } }

        public static string ExportWindow_ExportFileExtension_Title { get { return Get(); } }

        public static string ExportWindow_ExportFileName_Title { get { return Get(); } }

        public static string ExportWindow_ExportFileExtensionWithoutWildcard_Title { get { return Get(); } }

        public static string ExportWindow_EmailTemplates_Title { get { return Get(); } }

        public static LocString UI_CaptionAddEmailTemplateFolder { get { return new LocString("UI_CaptionAddEmailTemplateFolder"); } }

        public static LocString UI_CaptionEditEmailTemplateFolder { get { return new LocString("UI_CaptionEditEmailTemplateFolder"); } }

        public static LocString UI_CaptionAddEmailTemplateVariant { get { return new LocString("UI_CaptionAddEmailTemplateVariant"); } }

        public static LocString UI_CaptionEditEmailTemplateVariant { get { return new LocString("UI_CaptionEditEmailTemplateVariant"); } }

        /// <summary>
        /// The text of the key named like the calling property, in the current culture, else the
        /// fallback culture, else the key.
        /// </summary>
        private static string Get([CallerMemberName] string key = null)
        {
            return LocalizationManager.Manager.GetString(key);
        }
    }
}
