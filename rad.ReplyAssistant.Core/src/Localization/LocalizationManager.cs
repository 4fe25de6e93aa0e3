using System.Globalization;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Holds the culture the texts are shown in and the culture used when a text is missing in
    /// it (the add-in sets both from Outlook's UI language), and the string table the key-based
    /// texts are read from.
    /// </summary>
    public class LocalizationManager
    {
        #region Fields

        private static readonly LocalizationManager current = new LocalizationManager();

        private static ReplyAssistantLocalization manager;

        #endregion Fields

        #region Constructors

        private LocalizationManager()
        {
            this.CurrentCulture = CultureInfo.CurrentUICulture;
            this.FallbackCulture = CultureInfo.GetCultureInfo("en");
        }

        #endregion Constructors

        #region Properties

        public static LocalizationManager Current
        {
            get { return current; }
        }

        /// <summary>
        /// The string table. ApplicationManager.Initialize sets it; until then the first read
        /// loads one.
        /// </summary>
        public static ReplyAssistantLocalization Manager
        {
            get { return manager ?? (manager = new ReplyAssistantLocalization()); }
            set { manager = value; }
        }

        public CultureInfo CurrentCulture { get; set; }

        public CultureInfo FallbackCulture { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the name of the property that holds a localized object's text for the culture:
        /// the culture's English name, "German" or "English" for the neutral cultures de and en.
        /// A specific culture (German (Germany)) or a culture without texts names no property,
        /// which LocalizedStringBase reads as "no value" and moves on to the next culture.
        /// </summary>
        public static string GetCultureResourceDictionaryName(CultureInfo culture)
        {
            return culture.EnglishName;
        }

        #endregion Methods
    }
}
