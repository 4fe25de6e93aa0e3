using System.Runtime.CompilerServices;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Texts of the string table for the inline-response menus, as properties named like their
    /// keys.
    /// </summary>
    public static class ResourcesUi
    {
        public static string UsedTemplates { get { return Get(); } }

        public static string AllTemplates { get { return Get(); } }

        public static string RefreshSalutation { get { return Get(); } }

        public static string AppendedSalutations { get { return Get(); } }

        public static string Salutations { get { return Get(); } }

        public static string CutoffIndicator { get { return Get(); } }

        public static string LanguageSwitch { get { return Get(); } }

        public static string MessageForUnreplacedTags { get { return Get(); } }

        public static string MessageForUnreplacedTagsTitle { get { return Get(); } }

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
