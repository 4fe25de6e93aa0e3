using System.Collections.Generic;

namespace rad.ReplyAssistant.Core.Email
{
    /// <summary>
    /// A language profile as stored in the embedded resource cld-0.6-profiles-binary.bin (protobuf-net, the members
    /// registered in LanguageDetector.Init): the language code, how many n-grams of length 1, 2 and 3 were counted, and
    /// how often each n-gram occurred. LanguageDetector copies it into NLangDetect's LangProfile.
    /// </summary>
    public class SerializeableLangProfile
    {
        public string name;

        public int[] n_words;

        public Dictionary<string, int> freq;
    }
}
