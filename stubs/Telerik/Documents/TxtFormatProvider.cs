// Stand-in for Telerik UI for WPF: plain text export of a RadDocument.
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider
    {
        public string Export(RadDocument document)
        {
            return string.Empty;
        }
    }
}
