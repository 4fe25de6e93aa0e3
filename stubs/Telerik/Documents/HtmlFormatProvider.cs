// Stand-in for Telerik UI for WPF: HTML import and export of a RadDocument, with the export settings.
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public enum DocumentExportLevel
    {
        Document,
        BodyOnly
    }

    public enum StylesExportMode
    {
        Inline
    }

    public enum ImageExportMode
    {
        ExportAsBase64
    }

    public enum StyleRepositoryExportMode
    {
        InlineReference
    }

    public class HtmlExportSettings
    {
        public DocumentExportLevel DocumentExportLevel { get; set; }

        public StylesExportMode StylesExportMode { get; set; }

        public bool ExportBoldAsStrong { get; set; }

        public bool ExportItalicAsEm { get; set; }

        public bool ExportFontStylesAsTags { get; set; }

        public bool ExportHeadingsAsTags { get; set; }

        public bool ExportStyleMetadata { get; set; }

        public ImageExportMode ImageExportMode { get; set; }

        public StyleRepositoryExportMode StyleRepositoryExportMode { get; set; }
    }

    public class HtmlFormatProvider
    {
        public HtmlExportSettings ExportSettings { get; set; } = new HtmlExportSettings();

        public RadDocument Import(string html)
        {
            return new RadDocument();
        }

        public string Export(RadDocument document)
        {
            return string.Empty;
        }
    }
}
