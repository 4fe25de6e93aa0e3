/*
 * Converts between HTML and plain text with HtmlAgilityPack and inserts elements into a document's
 * head. ConvertHtmlToText parses the markup and walks the node tree through the recursive
 * GetTextFromNode, which writes visible text to one shared StringWriter. ConvertTextToHtml goes
 * the other way by entitizing the text and turning line breaks into <br /> tags. The remaining
 * methods are thin wrappers over HtmlEntity, and each method logs its inputs and rethrows on
 * failure.
 */
using HtmlAgilityPack;
using System;
using System.IO;

namespace rad.ReplyAssistant.Core.Tools
{
    public static class HtmlTools
    {
        public static string AddHeadElement(string html, string headElement)
        {
            HtmlDocument doc = default(HtmlDocument);
            HtmlNode head = default(HtmlNode);

            try
            {
                doc = new HtmlDocument();
                doc.LoadHtml(html);
                // Selects the first head element anywhere in the tree; if the markup has none,
                // head is null, AppendChild throws, and the exception is logged and rethrown.
                head = doc.DocumentNode.SelectSingleNode("//head");
                // CreateNode parses headElement as markup to build the new node, which is appended
                // after any existing children of head.
                head.AppendChild(HtmlNode.CreateNode(headElement));
                return doc.DocumentNode.OuterHtml;
            }
            catch (Exception e) { e.Log(html, headElement, doc, head); throw; }
        }

        /// <summary>
        /// Depth-first walk that appends a node's readable text to output in document order; node
        /// types other than document, text and element, such as comments, write nothing.
        /// </summary>
        private static void GetTextFromNode(this HtmlNode node, TextWriter output)
        {
            HtmlNode subnode = default(HtmlNode);
            string parentNodeName = default(string);
            string text = default(string);
            HtmlNode childNode = default(HtmlNode);

            try
            {
                switch (node.NodeType)
                {
                    case HtmlNodeType.Document:
                        foreach (HtmlNode docnode in node.ChildNodes)
                        { subnode = docnode; subnode.GetTextFromNode(output); }
                        break;
                    case HtmlNodeType.Text:
                        parentNodeName = node.ParentNode.Name;
                        // Text inside script or style blocks is code, not visible content, so it
                        // is dropped.
                        if (parentNodeName == "script" || parentNodeName == "style")
                        { break; }
                        text = ((HtmlTextNode)node).Text;
                        if (HtmlNode.IsOverlappedClosingElement(text))
                        { break; }
                        // Whitespace-only text, such as indentation between tags, is skipped;
                        // other text is written untrimmed after entities are decoded, so "&amp;"
                        // becomes "&".
                        if (text.Trim().Length > 0)
                        {
                            output.Write(HtmlEntity.DeEntitize(text));
                        }
                        break;
                    case HtmlNodeType.Element:
                        switch (node.Name)
                        {
                            // Write a newline for this element type
                            case "p":
                                output.Write(Environment.NewLine);
                                break;

                            case "br":
                                output.Write(Environment.NewLine);
                                break;
                        }
                        // The newline is written before the children, so "<p>Hi</p><p>Yo</p>"
                        // yields NewLine, "Hi", NewLine, "Yo", with no trailing break after the
                        // last text.
                        if (node.HasChildNodes)
                        {
                            foreach (HtmlNode elementNode in node.ChildNodes)
                            { childNode = elementNode; childNode.GetTextFromNode(output); }
                        }
                        break;
                }
                return;
            }
            catch (Exception e) { e.Log(node, output, subnode, parentNodeName, text, childNode); throw; }
        }

        public static string ConvertHtmlToText(string html)
        {
            HtmlDocument htmlDoc = default(HtmlDocument);
            StringWriter output = default(StringWriter);

            try
            {
                htmlDoc = new HtmlDocument();
                htmlDoc.LoadHtml(html);
                output = new StringWriter();
                // The writer is disposed when the block exits, after ToString has already captured
                // the collected text.
                using (output)
                {
                    htmlDoc.DocumentNode.GetTextFromNode(output);
                    output.Flush();
                    return output.ToString();
                }
            }
            catch (Exception e) { e.Log(html, htmlDoc, output); throw; }
        }

        public static string ConvertTextToHtml(string text)
        {
            string html = default(string);

            try
            {
                // Null or empty input is returned as it is, so null stays null.
                if (string.IsNullOrEmpty(text)) { return text; }
                html = text;
                html = HtmlEntity.Entitize(text);
                // Only the exact Environment.NewLine sequence is replaced: on Windows "a\r\nb"
                // becomes "a<br />b", while a lone "\n" is left in place.
                html = html.Replace(Environment.NewLine, "<br />");
                return html;
            }
            catch (Exception e) { e.Log(text, html); throw; }
        }

        public static string DeEntitizeHtml(string html)
        {
            try { return HtmlEntity.DeEntitize(html); }
            catch (Exception e) { e.Log(html); throw; }
        }

        public static string EntitizeHtml(string html)
        {
            try { return HtmlEntity.Entitize(html); }
            catch (Exception e) { e.Log(html); throw; }
        }
    }
}
