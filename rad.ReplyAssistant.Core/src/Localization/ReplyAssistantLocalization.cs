using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// The product's string table: German and English texts by key, read from the embedded
    /// resource Localization/Strings.txt. Every key-based front-end (LocManager, Localizer,
    /// Strings, ResourcesUi, LRM, ...) and every LocString with a key answers from it.
    /// </summary>
    public class ReplyAssistantLocalization
    {
        #region Fields

        private const string ResourceName = "rad.ReplyAssistant.Core.Localization.Strings.txt";

        // Culture name (a header column such as "de") to the texts of that culture by key.
        private readonly Dictionary<string, Dictionary<string, string>> texts =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        #endregion Fields

        #region Constructors

        public ReplyAssistantLocalization()
        {
            using (Stream stream = typeof(ReplyAssistantLocalization).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The string table resource " + ResourceName + " is missing.");
                }

                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    this.Load(reader);
                }
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the text of the key in the culture, or else in its parent cultures (de-AT, then
        /// de); null when none of them has one.
        /// </summary>
        public string GetString(string key, CultureInfo culture)
        {
            Dictionary<string, string> cultureTexts;
            string text;

            if (key == null)
            {
                return null;
            }

            for (CultureInfo c = culture; c != null && !c.Equals(CultureInfo.InvariantCulture); c = c.Parent)
            {
                if (this.texts.TryGetValue(c.Name, out cultureTexts) && cultureTexts.TryGetValue(key, out text))
                {
                    return text;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the text of the key in LocalizationManager.Current.CurrentCulture, else in its
        /// FallbackCulture; a key the table doesn't know is returned as it is.
        /// </summary>
        public string GetString(string key)
        {
            return this.GetString(key, LocalizationManager.Current.CurrentCulture)
                   ?? this.GetString(key, LocalizationManager.Current.FallbackCulture)
                   ?? key;
        }

        /// <summary>
        /// The cultures the table has texts for, each as its specific culture (de-DE, en-US).
        /// </summary>
        public IEnumerable<CultureInfo> GetAllCultures()
        {
            return this.texts.Keys.Select(CultureInfo.CreateSpecificCulture).ToList();
        }

        private void Load(TextReader reader)
        {
            string line;
            string[] cultureNames = null;

            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                string[] columns = line.Split('\t');

                // The first line that is no comment names the culture of each column.
                if (cultureNames == null)
                {
                    cultureNames = columns;
                    for (int i = 1; i < cultureNames.Length; i++)
                    {
                        this.texts[cultureNames[i]] = new Dictionary<string, string>(StringComparer.Ordinal);
                    }
                    continue;
                }

                for (int i = 1; i < columns.Length && i < cultureNames.Length; i++)
                {
                    if (columns[i].Length > 0)
                    {
                        this.texts[cultureNames[i]][columns[0]] = columns[i].Replace("\\n", Environment.NewLine);
                    }
                }
            }
        }

        #endregion Methods
    }
}
