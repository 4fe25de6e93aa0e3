// Stand-in for Telerik UI for WPF: the document model of the rich text editor.
namespace Telerik.Windows.Documents.Model
{
    public class RadDocument
    {
        public DocumentSelection Selection { get; } = new DocumentSelection();

        public double ParagraphDefaultSpacingAfter { get; set; }

        public double ParagraphDefaultSpacingBefore { get; set; }
    }

    public class DocumentSelection
    {
        public void SelectAll()
        {
        }

        public void Clear()
        {
        }
    }
}
