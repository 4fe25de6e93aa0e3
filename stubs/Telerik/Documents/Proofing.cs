// Stand-in for Telerik UI for WPF: spell checking dictionaries and the editor's spell checker.
using System.Globalization;
using System.IO;

namespace Telerik.Windows.Documents.Proofing
{
    public class RadDictionary
    {
        public void Load(Stream stream)
        {
        }
    }

    public class DocumentSpellChecker
    {
        public void AddDictionary(RadDictionary dictionary, CultureInfo culture)
        {
        }
    }
}
