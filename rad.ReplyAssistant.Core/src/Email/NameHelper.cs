/*
 * Looks up first and last names in the injected NamesCache, lower-casing the input first so that
 * matching ignores case. Null or empty input returns Gender.Unknown or false before the cache is
 * touched.
 */
using System;
using System.Linq;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Model;
using Unity;

namespace rad.ReplyAssistant.Core.Email
{
    public class NameHelper
    {
        public NameHelper()
        {
        }

        /// <summary>
        /// Unity fills this through property injection, not through the constructor. On an instance
        /// made with plain new it stays null, and every lookup with non-empty text throws
        /// NullReferenceException.
        /// </summary>
        [Dependency]
        public NamesCache NamesCache { get; set; }

        public Gender GetGender(String firstname)
        {
            String key = null;
            Gender gender;

            if (String.IsNullOrEmpty(firstname))
            {
                return Gender.Unknown;
            }

            // ToLower uses the current culture, so "Anna" and "ANNA" both match only if the cache
            // holds the lower-case key "anna".
            key = firstname.ToLower();

            if (NamesCache.FirstnamesToGenders.TryGetValue(key, out gender))
            {
                return gender;
            }

            return Gender.Unknown;
        }

        public bool IsFirstname(String text)
        {
            String key = null;

            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            key = text.ToLower();

            return NamesCache.Firstnames.Contains(key);
        }

        public bool IsLastname(String text)
        {
            String key = null;

            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            key = text.ToLower();

            return NamesCache.Lastnames.Contains(key);
        }        
    }
}
