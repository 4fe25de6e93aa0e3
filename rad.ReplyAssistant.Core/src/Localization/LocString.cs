using System.Collections.Generic;
using System.Globalization;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// A text shown in the current culture. It carries its German and English texts inline
    /// (De, En), or a resource key whose texts come from the string table, or both (an inline
    /// text wins); keys added with Append are joined after the key's text, separated by a space.
    /// LocalizedStringBase.GetLocalizedValue reads the property of the current culture, then of
    /// the fallback culture, then the DefaultValue.
    /// </summary>
    public class LocString : LocalizedStringBase
    {
        #region Fields

        private static readonly CultureInfo german = CultureInfo.GetCultureInfo("de");

        private static readonly CultureInfo english = CultureInfo.GetCultureInfo("en");

        private readonly List<string> appendedKeys = new List<string>();

        private string de;

        private string en;

        private ReplyAssistantLocalization dictionary;

        #endregion Fields

        #region Constructors

        public LocString()
        {
        }

        public LocString(string key)
        {
            this.Key = key;
        }

        #endregion Constructors

        #region Properties

        public string De
        {
            get { return this.de ?? this.GetResourceText(german); }
            set { this.de = value; }
        }

        public string En
        {
            get { return this.en ?? this.GetResourceText(english); }
            set { this.en = value; }
        }

        /// <summary>
        /// The property LocalizationManager.GetCultureResourceDictionaryName names for German.
        /// </summary>
        public string German
        {
            get { return this.De; }
            set { this.De = value; }
        }

        /// <summary>
        /// The property LocalizationManager.GetCultureResourceDictionaryName names for English.
        /// </summary>
        public string English
        {
            get { return this.En; }
            set { this.En = value; }
        }

        /// <summary>
        /// The key of the text in the string table.
        /// </summary>
        public string Key { get; set; }

        public string Id
        {
            get { return this.Key; }
            set { this.Key = value; }
        }

        public string DefaultText
        {
            get { return this.DefaultValue; }
            set { this.DefaultValue = value; }
        }

        /// <summary>
        /// A note on where or how the text is used; it is not shown.
        /// </summary>
        public string Comment { get; set; }

        public string Value
        {
            get { return this.ToString(); }
        }

        #endregion Properties

        #region Methods

        public static LocString Create()
        {
            return new LocString();
        }

        public void SetKey(string key)
        {
            this.Key = key;
        }

        public void Loc(string key)
        {
            this.Key = key;
        }

        public void AddLabel(string key)
        {
            this.Key = key;
        }

        public void SetComment(string comment)
        {
            this.Comment = comment;
        }

        /// <summary>
        /// Notes the context the text is used in (LocContexts.Formality, LocContexts.Gender).
        /// </summary>
        public void When(string context)
        {
            this.Comment = context;
        }

        /// <summary>
        /// Reads the key's texts from the given string table instead of LocalizationManager.Manager.
        /// </summary>
        public void Import(ReplyAssistantLocalization dictionary)
        {
            this.dictionary = dictionary;
        }

        public void Append(string key)
        {
            this.appendedKeys.Add(key);
        }

        /// <summary>
        /// The localized text, formatted with the arguments when there are any.
        /// </summary>
        public string LocalizedString(params object[] arguments)
        {
            return arguments.Length == 0 ? this.ToString() : this.Format(arguments);
        }

        /// <summary>
        /// The texts of the key and the appended keys in the culture, joined by spaces; null when
        /// there is no key or the table lacks one of them in that culture.
        /// </summary>
        private string GetResourceText(CultureInfo culture)
        {
            var keys = new List<string>();
            var parts = new List<string>();
            ReplyAssistantLocalization table = this.dictionary ?? LocalizationManager.Manager;

            if (this.Key != null)
            {
                keys.Add(this.Key);
            }
            keys.AddRange(this.appendedKeys);
            if (keys.Count == 0)
            {
                return null;
            }

            foreach (string key in keys)
            {
                string text = table.GetString(key, culture);
                if (text == null)
                {
                    return null;
                }
                parts.Add(text);
            }

            return string.Join(" ", parts);
        }

        #endregion Methods
    }
}
