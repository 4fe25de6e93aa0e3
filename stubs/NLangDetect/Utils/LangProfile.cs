// Stand-in for NLangDetect: a language profile, as the caller fills it from its own serialized profiles.
using System.Collections.Generic;

namespace NLangDetect.Core.Utils
{
    public class LangProfile
    {
        /// <summary>The language code, e.g. "de"; its Language value is the code with '-' as '_'.</summary>
        public string name;

        /// <summary>How many n-grams of length 1, 2 and 3 the profile was counted from.</summary>
        public int[] n_words;

        /// <summary>How often each n-gram of 1 to 3 characters occurred.</summary>
        public Dictionary<string, int> freq;
    }
}
