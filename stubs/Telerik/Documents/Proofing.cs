// Stand-in for Telerik UI for WPF: spell checking dictionaries, handed to the WPF spell checker.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Documents.Proofing
{
    /// <summary>A word list, read one word a line.</summary>
    public class RadDictionary
    {
        private readonly List<string> _words = new List<string>();

        public void Load(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0)
                    {
                        _words.Add(line);
                    }
                }
            }
        }

        internal IEnumerable<string> Words
        {
            get { return _words; }
        }
    }

    /// <summary>
    /// The spell checker of an editor. A dictionary added here becomes a custom dictionary of the
    /// WPF spell checker (a .lex file in the temp folder); the invariant culture means all languages.
    /// </summary>
    public class DocumentSpellChecker
    {
        private readonly TextBoxBase _owner;

        internal DocumentSpellChecker(TextBoxBase owner)
        {
            _owner = owner;
        }

        public void AddDictionary(RadDictionary dictionary, CultureInfo culture)
        {
            var path = Path.Combine(Path.GetTempPath(), "RadDictionary_" + Guid.NewGuid().ToString("N") + ".lex");
            using (var writer = new StreamWriter(path))
            {
                if (!culture.Equals(CultureInfo.InvariantCulture))
                {
                    writer.WriteLine("#LID " + culture.LCID);
                }

                foreach (var word in dictionary.Words)
                {
                    writer.WriteLine(word);
                }
            }

            SpellCheck.GetCustomDictionaries(_owner).Add(new Uri(path));
        }
    }
}
