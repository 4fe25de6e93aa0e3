// Stand-in for Telerik UI for WPF: the document model of the rich text editor, a wrapper around a
// WPF FlowDocument.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Telerik.Windows.Documents.Model
{
    public class RadDocument
    {
        private double _paragraphDefaultSpacingAfter = double.NaN;
        private double _paragraphDefaultSpacingBefore = double.NaN;

        public RadDocument()
        {
            FlowDocument = new FlowDocument(new Paragraph());
            Selection = new DocumentSelection(this);
        }

        public DocumentSelection Selection { get; }

        /// <summary>Space below each paragraph, in device-independent pixels (NaN: WPF's default).</summary>
        public double ParagraphDefaultSpacingAfter
        {
            get { return _paragraphDefaultSpacingAfter; }
            set
            {
                _paragraphDefaultSpacingAfter = value;
                ApplyParagraphSpacing();
            }
        }

        /// <summary>Space above each paragraph, in device-independent pixels (NaN: WPF's default).</summary>
        public double ParagraphDefaultSpacingBefore
        {
            get { return _paragraphDefaultSpacingBefore; }
            set
            {
                _paragraphDefaultSpacingBefore = value;
                ApplyParagraphSpacing();
            }
        }

        internal FlowDocument FlowDocument { get; }

        /// <summary>The editor showing this document, if any.</summary>
        internal RichTextBox Editor { get; set; }

        /// <summary>The spacing goes into an implicit Paragraph style, so new paragraphs get it too.</summary>
        private void ApplyParagraphSpacing()
        {
            var style = new Style(typeof(Paragraph));
            if (!double.IsNaN(_paragraphDefaultSpacingAfter) || !double.IsNaN(_paragraphDefaultSpacingBefore))
            {
                var margin = new Thickness(0, double.IsNaN(_paragraphDefaultSpacingBefore) ? 0 : _paragraphDefaultSpacingBefore,
                    0, double.IsNaN(_paragraphDefaultSpacingAfter) ? 0 : _paragraphDefaultSpacingAfter);
                style.Setters.Add(new Setter(Block.MarginProperty, margin));
            }

            FlowDocument.Resources[typeof(Paragraph)] = style;
        }
    }

    /// <summary>
    /// The selection in a document: the editor's selection while the document is shown in one,
    /// otherwise a range kept here.
    /// </summary>
    public class DocumentSelection
    {
        private readonly RadDocument _document;
        private TextRange _range;

        internal DocumentSelection(RadDocument document)
        {
            _document = document;
        }

        public void SelectAll()
        {
            var flowDocument = _document.FlowDocument;
            Select(flowDocument.ContentStart, flowDocument.ContentEnd);
        }

        /// <summary>Leaves nothing selected; the caret stays at the start of the former selection.</summary>
        public void Clear()
        {
            var start = _document.Editor?.Selection.Start ?? _range?.Start ?? _document.FlowDocument.ContentStart;
            Select(start, start);
        }

        private void Select(TextPointer start, TextPointer end)
        {
            if (_document.Editor != null)
            {
                _document.Editor.Selection.Select(start, end);
            }
            else
            {
                _range = new TextRange(start, end);
            }
        }
    }
}
