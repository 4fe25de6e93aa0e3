// Stand-in for Office's shared object model (Microsoft.Office.Core): the language settings the add-in reads to learn
// Outlook's UI language. The in-memory implementation is InMemoryLanguageSettings (namespace ...Outlook.InMemory).
namespace Microsoft.Office.Core
{
    public interface LanguageSettings
    {
        /// <summary>The language ID (LCID, e.g. 1031 for German) Office uses for the given purpose.</summary>
        int get_LanguageID(MsoAppLanguageID Id);
    }

    public enum MsoAppLanguageID
    {
        msoLanguageIDUI = 2
    }
}
