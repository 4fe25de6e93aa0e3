// Stand-in for Word's object model (Microsoft.Office.Interop.Word) as Outlook's mail editor exposes it: the document,
// its ranges and words, the selection (as the predefined bookmark "\Sel"), and Find.Execute with named arguments. It defines no Application, _Application or Selection,
// because files import the Outlook and Word namespaces together. The in-memory document is in
// InMemory/InMemoryDocument.cs (namespace ...Word.InMemory).
namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
        Range Content { get; }

        Words Words { get; }

        /// <summary>The document's bookmarks; Word's predefined "\Sel" is the selection (the cursor).</summary>
        Bookmarks Bookmarks { get; }
    }

    public interface Range
    {
        int Start { get; }

        /// <summary>Setting it replaces the range's text; the range then covers the new text.</summary>
        string Text { get; set; }

        Find Find { get; }

        /// <summary>Makes the range the selection.</summary>
        void Select();

        /// <summary>Collapses the range to its start (the default) or to its end.</summary>
        void Collapse(object Direction = null);

        /// <summary>Replaces the range by the file's content (an HTML file by its text); the range then covers it.</summary>
        void InsertFile(string FileName);
    }

    public interface Bookmarks
    {
        Bookmark this[object Index] { get; }
    }

    public interface Bookmark
    {
        Range Range { get; }
    }

    public enum WdCollapseDirection
    {
        wdCollapseEnd = 0
    }

    public interface Words
    {
        int Count { get; }

        Range this[int Index] { get; }
    }

    public interface Find
    {
        /// <summary>
        /// Searches the range for FindText. With Replace set to wdReplaceAll every match is replaced by ReplaceWith (any
        /// other non-zero value replaces the first); without it the range moves to the first match. Returns whether
        /// anything was found. Word's codes ^p (paragraph), ^l (line
        /// break), ^t (tab) and ^^ (caret) may be used in both texts. Matching ignores case.
        /// </summary>
        bool Execute(object FindText = null, object ReplaceWith = null, object Replace = null);
    }

    public enum WdReplace
    {
        wdReplaceAll = 2
    }
}
