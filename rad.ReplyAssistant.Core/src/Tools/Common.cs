using System;
using System.Collections.Generic;

namespace rad.ReplyAssistant.Core.Tools
{
    public static class Common
    {
        /// <summary>
        /// The signature delimiter and the closing words of the usual German and English closings
        /// ("Mit freundlichen Grüßen", "Kind regards", "Cheers", ...).
        /// </summary>
        private static readonly HashSet<string> signatureKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "--", "Gruß", "Grüße", "Grüßen", "Hochachtungsvoll", "Regards", "Sincerely", "Faithfully", "Cheers"
            };

        /// <summary>
        /// Whether a word (as Word gives it, with its trailing space) ends a closing, after which
        /// the signature follows.
        /// </summary>
        public static bool IsSignatureKeyword(string word)
        {
            return word != null && signatureKeywords.Contains(word.Trim());
        }
    }
}
