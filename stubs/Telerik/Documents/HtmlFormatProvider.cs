// Stand-in for Telerik UI for WPF: HTML import and export of a RadDocument. A plain conversion:
// paragraphs, lists, line breaks, links, images, bold/italic/underline, font, size and colour.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using HtmlAgilityPack;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public enum DocumentExportLevel
    {
        /// <summary>A whole HTML page.</summary>
        Document,

        /// <summary>Only what goes between body tags.</summary>
        BodyOnly
    }

    public enum StylesExportMode
    {
        /// <summary>Formatting goes into style attributes of the elements.</summary>
        Inline
    }

    public enum ImageExportMode
    {
        /// <summary>Images are written as data: URIs holding PNG.</summary>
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

        /// <summary>Bold as strong instead of a font-weight style (or b, with ExportFontStylesAsTags).</summary>
        public bool ExportBoldAsStrong { get; set; }

        /// <summary>Italic as em instead of a font-style style (or i, with ExportFontStylesAsTags).</summary>
        public bool ExportItalicAsEm { get; set; }

        /// <summary>Bold, italic and underline as b, i and u tags instead of styles.</summary>
        public bool ExportFontStylesAsTags { get; set; }

        /// <summary>The stand-in documents have no heading styles, so this changes nothing.</summary>
        public bool ExportHeadingsAsTags { get; set; }

        /// <summary>The stand-in writes no style metadata, so this changes nothing.</summary>
        public bool ExportStyleMetadata { get; set; }

        public ImageExportMode ImageExportMode { get; set; } = ImageExportMode.ExportAsBase64;

        public StyleRepositoryExportMode StyleRepositoryExportMode { get; set; }
    }

    public class HtmlFormatProvider
    {
        public HtmlExportSettings ExportSettings { get; set; } = new HtmlExportSettings();

        #region Import

        public RadDocument Import(string html)
        {
            var document = new RadDocument();
            var blocks = document.FlowDocument.Blocks;
            blocks.Clear();
            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html ?? string.Empty);
            var body = htmlDocument.DocumentNode.SelectSingleNode("//body") ?? htmlDocument.DocumentNode;
            var reader = new ImportState(blocks);
            ImportNodes(body, reader, new Span());
            if (blocks.Count == 0)
            {
                blocks.Add(new Paragraph());
            }

            return document;
        }

        /// <summary>Where imported content goes: the current block list, and the paragraph being filled.</summary>
        private sealed class ImportState
        {
            public ImportState(BlockCollection blocks)
            {
                Blocks = blocks;
            }

            public BlockCollection Blocks { get; }

            public InlineCollection Inlines { get; set; }

            /// <summary>The alignment of the block element being read, for the paragraph it starts.</summary>
            public TextAlignment? Alignment { get; set; }

            /// <summary>Paragraphs are started by their first content, so empty blocks leave none.</summary>
            public InlineCollection EnsureInlines()
            {
                if (Inlines == null)
                {
                    var paragraph = new Paragraph();
                    if (Alignment.HasValue)
                    {
                        paragraph.TextAlignment = Alignment.Value;
                    }

                    Blocks.Add(paragraph);
                    Inlines = paragraph.Inlines;
                }

                return Inlines;
            }
        }

        /// <summary>format carries the formatting in force (its values are copied onto each run).</summary>
        private static void ImportNodes(HtmlNode parent, ImportState state, Span format)
        {
            foreach (var node in parent.ChildNodes)
            {
                ImportNode(node, state, format);
            }
        }

        private static void ImportNode(HtmlNode node, ImportState state, Span format)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                // Only HTML white space collapses; a non-breaking space stays (it keeps a blank line).
                var text = Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"[ \t\r\n\f]+", " ");
                if (state.Inlines == null)
                {
                    text = text.TrimStart(' ');
                    if (text.Length == 0)
                    {
                        return;
                    }
                }

                var run = new Run(text);
                CopyFormat(format, run);
                state.EnsureInlines().Add(run);
                return;
            }

            if (node.NodeType != HtmlNodeType.Element)
            {
                return;
            }

            var name = node.Name.ToLowerInvariant();
            switch (name)
            {
                case "head":
                case "script":
                case "style":
                case "title":
                    return;
                case "br":
                    state.EnsureInlines().Add(new LineBreak());
                    return;
                case "img":
                    ImportImage(node, state);
                    return;
                case "ul":
                case "ol":
                    var list = new List { MarkerStyle = name == "ol" ? TextMarkerStyle.Decimal : TextMarkerStyle.Disc };
                    state.Blocks.Add(list);
                    state.Inlines = null;
                    foreach (var item in node.ChildNodes.Where(n => n.Name.Equals("li", StringComparison.OrdinalIgnoreCase)))
                    {
                        var listItem = new ListItem();
                        list.ListItems.Add(listItem);
                        var itemState = new ImportState(listItem.Blocks);
                        ImportNodes(item, itemState, ChildFormat(item, format));
                        if (listItem.Blocks.Count == 0)
                        {
                            listItem.Blocks.Add(new Paragraph());
                        }
                    }

                    return;
            }

            var childFormat = ChildFormat(node, format);
            if (IsBlock(name))
            {
                var outerAlignment = state.Alignment;
                var align = StyleValue(node, "text-align") ?? node.GetAttributeValue("align", null)?.ToLowerInvariant();
                switch (align)
                {
                    case "left":
                        state.Alignment = TextAlignment.Left;
                        break;
                    case "center":
                        state.Alignment = TextAlignment.Center;
                        break;
                    case "right":
                        state.Alignment = TextAlignment.Right;
                        break;
                    case "justify":
                        state.Alignment = TextAlignment.Justify;
                        break;
                }

                state.Inlines = null;
                ImportNodes(node, state, childFormat);
                state.Inlines = null;
                state.Alignment = outerAlignment;
                return;
            }

            if (name == "a" && node.GetAttributeValue("href", null) is string href)
            {
                var hyperlink = new Hyperlink();
                if (Uri.TryCreate(HtmlEntity.DeEntitize(href), UriKind.RelativeOrAbsolute, out var uri))
                {
                    hyperlink.NavigateUri = uri;
                }

                var inlines = state.EnsureInlines();
                inlines.Add(hyperlink);
                state.Inlines = hyperlink.Inlines;
                ImportNodes(node, state, childFormat);
                state.Inlines = inlines;
                return;
            }

            ImportNodes(node, state, childFormat);
        }

        private static bool IsBlock(string name)
        {
            switch (name)
            {
                case "p":
                case "div":
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                case "blockquote":
                case "pre":
                case "tr":
                case "li":
                    return true;
                default:
                    return false;
            }
        }

        private static void ImportImage(HtmlNode node, ImportState state)
        {
            var source = node.GetAttributeValue("src", string.Empty);
            var match = Regex.Match(source, @"^data:image/[a-z+]+;base64,(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                return;
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(Convert.FromBase64String(match.Groups[1].Value));
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            var image = new Image { Source = bitmap, Stretch = Stretch.Fill };
            var width = node.GetAttributeValue("width", 0);
            var height = node.GetAttributeValue("height", 0);
            image.Width = width > 0 ? width : bitmap.Width;
            image.Height = height > 0 ? height : bitmap.Height;
            state.EnsureInlines().Add(new InlineUIContainer(image));
        }

        /// <summary>The formatting in force inside node: format plus what the tag and its style add.</summary>
        private static Span ChildFormat(HtmlNode node, Span format)
        {
            var result = new Span();
            CopyFormat(format, result);
            switch (node.Name.ToLowerInvariant())
            {
                case "b":
                case "strong":
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    result.FontWeight = FontWeights.Bold;
                    break;
                case "i":
                case "em":
                    result.FontStyle = FontStyles.Italic;
                    break;
                case "u":
                    result.TextDecorations = TextDecorations.Underline;
                    break;
                case "font":
                    if (node.GetAttributeValue("face", null) is string face)
                    {
                        result.FontFamily = new FontFamily(face);
                    }

                    SetColor(result, node.GetAttributeValue("color", null));
                    break;
            }

            var weight = StyleValue(node, "font-weight");
            if (weight != null)
            {
                result.FontWeight = weight == "bold" || weight == "bolder" || (int.TryParse(weight, out var w) && w >= 600)
                    ? FontWeights.Bold
                    : FontWeights.Normal;
            }

            var style = StyleValue(node, "font-style");
            if (style != null)
            {
                result.FontStyle = style == "italic" || style == "oblique" ? FontStyles.Italic : FontStyles.Normal;
            }

            var decoration = StyleValue(node, "text-decoration");
            if (decoration != null)
            {
                result.TextDecorations = decoration.Contains("underline") ? TextDecorations.Underline : null;
            }

            var family = StyleValue(node, "font-family");
            if (!string.IsNullOrEmpty(family))
            {
                result.FontFamily = new FontFamily(family.Replace("'", string.Empty).Replace("\"", string.Empty));
            }

            var size = ParseSize(StyleValue(node, "font-size"));
            if (size > 0)
            {
                result.FontSize = size;
            }

            SetColor(result, StyleValue(node, "color"));
            return result;
        }

        private static void CopyFormat(Inline from, Inline to)
        {
            foreach (var property in new[]
            {
                TextElement.FontWeightProperty, TextElement.FontStyleProperty, Inline.TextDecorationsProperty,
                TextElement.FontFamilyProperty, TextElement.FontSizeProperty, TextElement.ForegroundProperty
            })
            {
                var value = from.ReadLocalValue(property);
                if (value != DependencyProperty.UnsetValue)
                {
                    to.SetValue(property, value);
                }
            }
        }

        private static string StyleValue(HtmlNode node, string property)
        {
            var style = node.GetAttributeValue("style", null);
            if (style == null)
            {
                return null;
            }

            foreach (var declaration in HtmlEntity.DeEntitize(style).Split(';'))
            {
                var colon = declaration.IndexOf(':');
                if (colon > 0 && declaration.Substring(0, colon).Trim().Equals(property, StringComparison.OrdinalIgnoreCase))
                {
                    return declaration.Substring(colon + 1).Trim().ToLowerInvariant();
                }
            }

            return null;
        }

        /// <summary>A CSS size (pt, px or a plain number of pixels) in device-independent pixels; 0 if unreadable.</summary>
        private static double ParseSize(string size)
        {
            var match = size == null ? Match.Empty : Regex.Match(size, @"^([\d.]+)\s*(pt|px)?$");
            if (!match.Success || !double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return 0;
            }

            return match.Groups[2].Value == "pt" ? value * 96 / 72 : value;
        }

        private static void SetColor(Inline inline, string color)
        {
            if (string.IsNullOrEmpty(color))
            {
                return;
            }

            try
            {
                inline.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            catch (FormatException)
            {
                // Colours that WPF cannot read (rgb(), named CSS-only colours) are left out.
            }
        }

        #endregion

        #region Export

        public string Export(RadDocument document)
        {
            var html = new StringBuilder();
            var settings = ExportSettings ?? new HtmlExportSettings();
            if (settings.DocumentExportLevel == DocumentExportLevel.Document)
            {
                html.Append("<!DOCTYPE html>\r\n<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>");
            }

            var writer = new ExportWriter(html, settings, document);
            foreach (var block in document.FlowDocument.Blocks)
            {
                writer.WriteBlock(block);
            }

            if (settings.DocumentExportLevel == DocumentExportLevel.Document)
            {
                html.Append("</body></html>");
            }

            return html.ToString();
        }

        private sealed class ExportWriter
        {
            private readonly StringBuilder _html;
            private readonly HtmlExportSettings _settings;
            private readonly RadDocument _document;

            public ExportWriter(StringBuilder html, HtmlExportSettings settings, RadDocument document)
            {
                _html = html;
                _settings = settings;
                _document = document;
            }

            public void WriteBlock(Block block)
            {
                switch (block)
                {
                    case Paragraph paragraph:
                        WriteParagraph(paragraph);
                        break;
                    case List list:
                        var tag = list.MarkerStyle == TextMarkerStyle.Decimal || list.MarkerStyle == TextMarkerStyle.LowerLatin ||
                                  list.MarkerStyle == TextMarkerStyle.UpperLatin || list.MarkerStyle == TextMarkerStyle.LowerRoman ||
                                  list.MarkerStyle == TextMarkerStyle.UpperRoman
                            ? "ol"
                            : "ul";
                        _html.Append('<').Append(tag).Append('>');
                        foreach (var item in list.ListItems)
                        {
                            _html.Append("<li>");
                            // A list item of one paragraph is written without the paragraph tags.
                            if (item.Blocks.Count == 1 && item.Blocks.FirstBlock is Paragraph only)
                            {
                                WriteInlines(only.Inlines);
                            }
                            else
                            {
                                foreach (var child in item.Blocks)
                                {
                                    WriteBlock(child);
                                }
                            }

                            _html.Append("</li>");
                        }

                        _html.Append("</").Append(tag).Append('>');
                        break;
                    case Section section:
                        foreach (var child in section.Blocks)
                        {
                            WriteBlock(child);
                        }

                        break;
                }
            }

            private void WriteParagraph(Paragraph paragraph)
            {
                var style = new StringBuilder();
                var before = _document.ParagraphDefaultSpacingBefore;
                var after = _document.ParagraphDefaultSpacingAfter;
                if (!double.IsNaN(before) || !double.IsNaN(after))
                {
                    style.AppendFormat(CultureInfo.InvariantCulture, "margin-top:{0}px;margin-bottom:{1}px;",
                        double.IsNaN(before) ? 0 : before, double.IsNaN(after) ? 0 : after);
                }

                if (paragraph.TextAlignment != TextAlignment.Left)
                {
                    style.Append("text-align:").Append(paragraph.TextAlignment.ToString().ToLowerInvariant()).Append(';');
                }

                _html.Append("<p");
                AppendStyle(style);
                _html.Append('>');
                if (paragraph.Inlines.Count == 0)
                {
                    _html.Append("&nbsp;");
                }

                WriteInlines(paragraph.Inlines);
                _html.Append("</p>");
            }

            private void WriteInlines(InlineCollection inlines)
            {
                foreach (var inline in inlines)
                {
                    WriteInline(inline);
                }
            }

            private void WriteInline(Inline inline)
            {
                switch (inline)
                {
                    case Run run:
                        WriteRun(run);
                        break;
                    case LineBreak _:
                        _html.Append("<br />");
                        break;
                    case Hyperlink hyperlink:
                        _html.Append("<a href=\"").Append(WebUtility.HtmlEncode(hyperlink.NavigateUri?.OriginalString ?? string.Empty)).Append("\">");
                        WriteInlines(hyperlink.Inlines);
                        _html.Append("</a>");
                        break;
                    case Span span:
                        WriteInlines(span.Inlines);
                        break;
                    case InlineUIContainer container when container.Child is Image image:
                        WriteImage(image);
                        break;
                }
            }

            /// <summary>
            /// Bold, italic and underline come from the run's effective values; font, size and
            /// colour only where the text sets them (not where they come from the editor).
            /// </summary>
            private void WriteRun(Run run)
            {
                var open = new StringBuilder();
                var close = new StringBuilder();
                var style = new StringBuilder();
                if (run.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight())
                {
                    AddTag(_settings.ExportBoldAsStrong ? "strong" : _settings.ExportFontStylesAsTags ? "b" : null, "font-weight:bold;", open, close, style);
                }

                if (run.FontStyle == FontStyles.Italic || run.FontStyle == FontStyles.Oblique)
                {
                    AddTag(_settings.ExportItalicAsEm ? "em" : _settings.ExportFontStylesAsTags ? "i" : null, "font-style:italic;", open, close, style);
                }

                if (IsUnderlined(run))
                {
                    AddTag(_settings.ExportFontStylesAsTags ? "u" : null, "text-decoration:underline;", open, close, style);
                }

                if (IsSetOnText(run, TextElement.FontFamilyProperty))
                {
                    style.Append("font-family:'").Append(run.FontFamily.Source).Append("';");
                }

                if (IsSetOnText(run, TextElement.FontSizeProperty))
                {
                    style.AppendFormat(CultureInfo.InvariantCulture, "font-size:{0}pt;", Math.Round(run.FontSize * 72 / 96, 1));
                }

                if (IsSetOnText(run, TextElement.ForegroundProperty) && run.Foreground is SolidColorBrush brush)
                {
                    style.AppendFormat("color:#{0:X2}{1:X2}{2:X2};", brush.Color.R, brush.Color.G, brush.Color.B);
                }

                _html.Append(open);
                if (style.Length > 0)
                {
                    _html.Append("<span");
                    AppendStyle(style);
                    _html.Append('>');
                }

                _html.Append(WebUtility.HtmlEncode(run.Text).Replace("  ", " &nbsp;"));
                if (style.Length > 0)
                {
                    _html.Append("</span>");
                }

                _html.Append(close);
            }

            private static void AddTag(string tag, string css, StringBuilder open, StringBuilder close, StringBuilder style)
            {
                if (tag == null)
                {
                    style.Append(css);
                    return;
                }

                open.Append('<').Append(tag).Append('>');
                close.Insert(0, "</" + tag + ">");
            }

            private void WriteImage(Image image)
            {
                if (_settings.ImageExportMode != ImageExportMode.ExportAsBase64 || !(image.Source is BitmapSource bitmap))
                {
                    return;
                }

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    _html.AppendFormat(CultureInfo.InvariantCulture, "<img src=\"data:image/png;base64,{0}\" width=\"{1}\" height=\"{2}\" />",
                        Convert.ToBase64String(stream.ToArray()),
                        Math.Round(double.IsNaN(image.Width) ? bitmap.Width : image.Width),
                        Math.Round(double.IsNaN(image.Height) ? bitmap.Height : image.Height));
                }
            }

            private void AppendStyle(StringBuilder style)
            {
                if (style.Length > 0)
                {
                    _html.Append(" style=\"").Append(style).Append('"');
                }
            }

            private static bool IsUnderlined(Inline inline)
            {
                for (var element = inline; element != null; element = element.Parent as Inline)
                {
                    if (element.TextDecorations != null && element.TextDecorations.Any(d => d.Location == TextDecorationLocation.Underline))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>Whether the run, an inline around it or its block sets the property itself.</summary>
            private static bool IsSetOnText(TextElement element, DependencyProperty property)
            {
                for (; element != null; element = element.Parent as TextElement)
                {
                    if (element.ReadLocalValue(property) != DependencyProperty.UnsetValue)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion
    }
}
