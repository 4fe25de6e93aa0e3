// Stand-in for Telerik UI for WPF: plain text export of a RadDocument.
using System.Windows.Documents;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider
    {
        /// <summary>The document's text, paragraphs separated by line breaks.</summary>
        public string Export(RadDocument document)
        {
            var flowDocument = document.FlowDocument;
            var text = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd).Text;
            // WPF ends the last paragraph with a line break too.
            return text.EndsWith("\r\n") ? text.Substring(0, text.Length - 2) : text;
        }
    }
}
