// Stand-in for NLangDetect: the languages a detector reports, named by their codes (lower case): those of the
// profiles the project ships (de, en) and the regional code the caller names (as_in); a profile whose name is none
// of these is still scored, but reported as no result.
namespace NLangDetect.Core
{
    public enum Language
    {
        de, en, as_in
    }
}
