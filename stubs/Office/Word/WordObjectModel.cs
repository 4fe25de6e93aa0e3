// Stand-in for Word's object model (Microsoft.Office.Interop.Word) as Outlook's mail editor exposes it: the document,
// its ranges and words, and Find.Execute with named arguments. It defines no Application, _Application or Selection,
// because files import the Outlook and Word namespaces together. The in-memory document is in
// InMemory/InMemoryDocument.cs (namespace ...Word.InMemory).
namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
        Range Content { get; }

        Words Words { get; }
    }

    public interface Range
    {
        int Start { get; }

        string Text { get; }

        Find Find { get; }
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
