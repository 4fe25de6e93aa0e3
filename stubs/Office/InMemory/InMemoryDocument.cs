// Stand-in for Word's object model: an in-memory document over a mail body, as Outlook's mail editor (WordEditor,
// ActiveInlineResponseWordEditor) exposes it. The document text is the body with a paragraph mark (\r) for each line break
// and one at the end, as in Word; replacements made through Find.Execute and text set or inserted through a range are
// written back to the mail. The selection (the cursor) starts at the beginning of the document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word.InMemory
{
    /// <summary>The text a document edits: a mail body, lines separated by CR LF.</summary>
    internal interface IEditorBody
    {
        string EditorText { get; }

        /// <summary>Stores the edited text. oldText, newText and all tell which replacement produced it (in body form).</summary>
        void ApplyEditorReplace(string editedText, string oldText, string newText, bool all);
    }

    public class InMemoryDocument : Document
    {
        private static readonly Regex _wordRegex = new Regex("\r|\v|[\\p{L}\\p{N}_'’]+[ \t\u00A0]*|[^\\p{L}\\p{N}_\\s][ \t\u00A0]*|[ \t\u00A0]+");

        private readonly IEditorBody _body;

        internal InMemoryDocument(IEditorBody body)
        {
            _body = body;
        }

        /// <summary>The whole text in Word's form.</summary>
        public string Text => (_body.EditorText ?? "").Replace("\r\n", "\r").Replace('\n', '\r') + "\r";

        public Range Content => new InMemoryRange(this, 0, Text.Length);

        /// <summary>Words as Word counts them: a word with its trailing spaces, each punctuation mark, each paragraph mark.</summary>
        public Words Words => new InMemoryWords(this, _wordRegex.Matches(Text));

        public Bookmarks Bookmarks => new InMemoryBookmarks(this);

        /// <summary>Where the selection starts and ends in Text (kept inside the text).</summary>
        public int SelectionStart { get; internal set; }

        public int SelectionEnd { get; internal set; }

        /// <summary>Replaces Text[start, end) by text (line breaks as paragraph marks); the selection moves with the text after it.</summary>
        internal int Edit(int start, int end, string text)
        {
            var current = Text;
            start = Math.Min(start, current.Length - 1);
            end = Math.Max(start, Math.Min(end, current.Length - 1));
            text = (text ?? "").Replace("\r\n", "\r").Replace('\n', '\r');
            var edited = current.Substring(0, start) + text + current.Substring(end);
            var shift = text.Length - (end - start);
            SelectionStart = Shift(SelectionStart, start, end, shift);
            SelectionEnd = Shift(SelectionEnd, start, end, shift);
            Replace(edited, current.Substring(start, end - start), text, false);
            return start + text.Length;
        }

        private static int Shift(int position, int start, int end, int shift)
        {
            return position >= end ? position + shift : Math.Min(position, start);
        }

        internal void Replace(string editedText, string oldText, string newText, bool all)
        {
            if (editedText.EndsWith("\r", StringComparison.Ordinal))
            {
                editedText = editedText.Substring(0, editedText.Length - 1);
            }

            _body.ApplyEditorReplace(ToBody(editedText), ToBody(oldText), ToBody(newText), all);
        }

        private static string ToBody(string wordText)
        {
            return wordText.Replace('\v', '\r').Replace("\r", "\r\n");
        }
    }

    public class InMemoryRange : Range
    {
        internal InMemoryRange(InMemoryDocument document, int start, int end)
        {
            Document = document;
            Start = start;
            End = end;
        }

        public InMemoryDocument Document { get; }

        public int Start { get; internal set; }

        public int End { get; internal set; }

        public string Text
        {
            get
            {
                var text = Document.Text;
                var start = Math.Min(Start, text.Length);
                return text.Substring(start, Math.Min(End, text.Length) - start);
            }
        }

        public Find Find => new InMemoryFind(this);

        string Range.Text
        {
            get { return Text; }
            set { End = Document.Edit(Start, End, value); }
        }

        public void Select()
        {
            var length = Document.Text.Length - 1;
            Document.SelectionStart = Math.Min(Start, length);
            Document.SelectionEnd = Math.Min(End, length);
        }

        public void Collapse(object Direction = null)
        {
            if (Direction != null && !(Direction is System.Reflection.Missing) &&
                Convert.ToInt32(Direction, CultureInfo.InvariantCulture) == (int)WdCollapseDirection.wdCollapseEnd)
            {
                Start = End;
            }
            else
            {
                End = Start;
            }
        }

        public void InsertFile(string FileName)
        {
            var content = File.ReadAllText(FileName);
            var extension = Path.GetExtension(FileName).ToLowerInvariant();
            if (extension == ".htm" || extension == ".html" || content.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                content = Microsoft.Office.Interop.Outlook.InMemory.MailText.HtmlToText(content);
            }

            End = Document.Edit(Start, End, content);
        }
    }

    /// <summary>Only Word's predefined bookmark "\Sel", the selection, exists.</summary>
    public class InMemoryBookmarks : Bookmarks
    {
        private readonly InMemoryDocument _document;

        internal InMemoryBookmarks(InMemoryDocument document)
        {
            _document = document;
        }

        public Bookmark this[object Index]
        {
            get
            {
                if (!string.Equals(Convert.ToString(Index, CultureInfo.InvariantCulture), "\\Sel", StringComparison.OrdinalIgnoreCase))
                {
                    throw new COMException("The requested member of the collection does not exist.");
                }

                var length = _document.Text.Length - 1;
                return new InMemoryBookmark(new InMemoryRange(_document, Math.Min(_document.SelectionStart, length), Math.Min(_document.SelectionEnd, length)));
            }
        }
    }

    public class InMemoryBookmark : Bookmark
    {
        internal InMemoryBookmark(Range range)
        {
            Range = range;
        }

        public Range Range { get; }
    }

    public class InMemoryWords : Words
    {
        private readonly InMemoryDocument _document;
        private readonly MatchCollection _words;

        internal InMemoryWords(InMemoryDocument document, MatchCollection words)
        {
            _document = document;
            _words = words;
        }

        public int Count => _words.Count;

        /// <summary>1-based, as in Word.</summary>
        public Range this[int Index] => new InMemoryRange(_document, _words[Index - 1].Index, _words[Index - 1].Index + _words[Index - 1].Length);
    }

    public class InMemoryFind : Find
    {
        private readonly InMemoryRange _range;

        internal InMemoryFind(InMemoryRange range)
        {
            _range = range;
        }

        public bool Execute(object FindText = null, object ReplaceWith = null, object Replace = null)
        {
            var find = Decode(Convert.ToString(FindText, CultureInfo.InvariantCulture));
            if (find.Length == 0)
            {
                return false;
            }

            var text = _range.Document.Text;
            var start = Math.Min(_range.Start, text.Length);
            var end = Math.Min(_range.End, text.Length);
            var index = IndexOf(text, find, start, end);
            if (index < 0)
            {
                return false;
            }

            var mode = Replace == null || Replace is System.Reflection.Missing ? 0 : Convert.ToInt32(Replace, CultureInfo.InvariantCulture);
            if (mode == 0)
            {
                // Without replacing, the range becomes the text found.
                _range.Start = index;
                _range.End = index + find.Length;
                return true;
            }

            var replacement = Decode(Convert.ToString(ReplaceWith, CultureInfo.InvariantCulture));
            var all = mode == (int)WdReplace.wdReplaceAll;
            var edited = new StringBuilder(text.Substring(0, start));
            var position = start;
            var count = 0;
            while (index >= 0)
            {
                edited.Append(text, position, index - position).Append(replacement);
                position = index + find.Length;
                count += 1;
                index = all ? IndexOf(text, find, position, end) : -1;
            }

            edited.Append(text, position, text.Length - position);
            _range.End = end + count * (replacement.Length - find.Length);
            _range.Document.Replace(edited.ToString(), find, replacement, all);
            return true;
        }

        private static int IndexOf(string text, string find, int start, int end)
        {
            return end - start < find.Length ? -1 : text.IndexOf(find, start, end - start, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Word's special codes to characters; line breaks typed as text count as paragraph marks.</summary>
        private static string Decode(string text)
        {
            var result = new StringBuilder();
            text = (text ?? "").Replace("\r\n", "\r").Replace('\n', '\r');
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '^' && i + 1 < text.Length && "plt^".IndexOf(text[i + 1]) >= 0)
                {
                    i += 1;
                    result.Append(text[i] == 'p' ? '\r' : text[i] == 'l' ? '\v' : text[i] == 't' ? '\t' : '^');
                }
                else
                {
                    result.Append(text[i]);
                }
            }

            return result.ToString();
        }
    }
}
