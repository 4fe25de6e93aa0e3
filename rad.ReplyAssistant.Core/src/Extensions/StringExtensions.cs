/*
 * Static extension helpers for text in the reply assistant: case- and culture-aware searching,
 * word detection and extraction, clipping, removal of repeated separators, umlaut escaping,
 * visible escaping of control characters, and mapping short codes to the Gender, GreetingForm and
 * other enum types. The two word regexes are built lazily in static fields on first use and shared
 * by IsWord and MoveToNextWord. ToHumanReadable depends on the Symbols table and ToReadableChar,
 * and GetWords passes each match through CutAtFirstDot. The methods keep no other state, so they
 * can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using rad.ReplyAssistant.Core.Model;

// ReSharper disable CheckNamespace
namespace rad.ReplyAssistant.Core.Extensions
{
    /// <summary>
    /// String Extensions
    /// </summary>
    public static class StringExtensions
    {
        static readonly Dictionary<char, string> Symbols = new Dictionary<char, string>
            {
                {'\x8', "\\b"},
                {'\x9', "\\t"},
                {'\xA', "\\n"},
                {'\xC', "\\f"},
                {'\xD', "\\r"},
                {'\x5c', "\\\\"},
                {'\x7f', "\\u007f"}
            };

        /// <summary>
        /// Filled on first access through the properties below and reused after that, so each
        /// pattern is compiled once per process.
        /// </summary>
        static Regex letterWordRegex;
        static Regex digitWordRegex;

        static Regex LetterWordRegex
        {
            get
            {
                if (letterWordRegex == null)
                {
                    // The whole string must consist of ASCII letters, hyphens or German umlauts
                    // and ß, so "Grüß-Gott" matches while "abc1" or "a b" fail.
                    letterWordRegex = new Regex(@"^[a-zA-Z\-öÖäÄüÜß]+$", RegexOptions.Compiled);
                }

                return letterWordRegex;
            }
        }

        static Regex DigitWordRegex
        {
            get
            {
                if (digitWordRegex == null)
                {
                    // \w also accepts digits, underscore and non-ASCII letters, so "abc_12"
                    // matches but "12-3" does not.
                    digitWordRegex = new Regex(@"^(\w)+$", RegexOptions.Compiled);
                }

                return digitWordRegex;
            }
        }

        /// <summary>
        /// Contains case insensitve.
        /// </summary>
        /// <param name='value'>
        /// Value.
        /// </param>
        /// <param name='searchText'>
        /// Search text.
        /// </param>
        public static bool ContainsCaseInsensitive(this string value, string searchText)
        {
            // An empty search text gives false, although IndexOf on its own would report a match
            // at position 0.
            if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(searchText))
            {
                return false;
            }

            return value.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Contains ignoring case and line breaks.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the pattern is contained.
        /// <c>false</c> otherwise.
        /// </returns>
        /// <param name='value'>
        /// Value.
        /// </param>
        /// <param name='pattern'>
        /// Pattern.
        /// </param>
        public static bool ContainsIgnoringCaseAndLineBreaks(this string value, string pattern)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(pattern))
            {
                // Null and empty count as the same value: two empty inputs match, and only one
                // empty input does not.
                if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(pattern))
                {
                    return true;
                }

                return false;
            }

            // Only CR, LF and tab are removed and spaces stay, so "Hello\r\nWorld" contains
            // "loWor" (both become "helloworld" and "loworld") but not "lo World".
            string normalizedValue = value.Replace("\r", String.Empty).Replace("\n", String.Empty).Replace("\t", String.Empty).ToLower();
            string normalizedPattern = pattern.Replace("\r", String.Empty).Replace("\n", String.Empty).Replace("\t", String.Empty).ToLower();
            return normalizedValue.Contains(normalizedPattern);
        }

        public static bool ContainsWord(this string text, string word)
        {
            // The word is escaped, so regex metacharacters in it match literally, and the \b
            // boundaries stop "cat" from matching inside "concat".
            return Regex.IsMatch(text, $@"\b{Regex.Escape(word)}\b", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Dumps an object as a string to stdout
        /// </summary>
        /// <param name="value"></param>
        public static void Dump(this object value)
        {
            // Console.WriteLine(object) prints the value's ToString, and a null value prints an
            // empty line.
            Console.WriteLine(value);
        }

        public static string EscapeUmlauts(this string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            // Each replacement contains no umlaut, so the order of these steps does not change the
            // result, and UnescapeUmlauts reverses it.
            value = value.Replace("ä", "&#228;");
            value = value.Replace("ö", "&#246;");
            value = value.Replace("ü", "&#252;");
            value = value.Replace("Ä", "&#196;");
            value = value.Replace("Ö", "&#214;");
            value = value.Replace("Ü", "&#220;");
            value = value.Replace("ß", "&#223;");
            return value;
        }

        public static string[] GetWords(this string text)
        {
            // A letter run counts only if whitespace follows somewhere later or it ends the text,
            // so in "Hi there 42" only "Hi" and "there" come back, and a final "Bye." is dropped.
            // An umlaut splits a word: "Grüße now" gives "Gr", "e" and "now".
            MatchCollection matches = Regex.Matches(text, "[a-zA-Z]+(?=.*?\\s+)|[a-zA-Z]+$");
            IEnumerable<String> words = matches.OfType<Match>().Where(d => String.IsNullOrEmpty(d.Value) == false).Select(d => CutAtFirstDot(d.Value));
            return words.ToArray();
        }

        /// <summary>
        /// Checks whether the String is null or empty.
        /// </summary>
        /// <returns><c>true</c>, if or empty was ised, <c>false</c> otherwise.</returns>
        /// <param name="value">Value.</param>
        public static bool IsNullOrEmpty(this string value)
        {
            // Because it is an extension method, this can be called on a null reference, which
            // StartsWithAnyOf relies on.
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Determines whether is a word the specified value.
        /// </summary>
        /// <returns><c>true</c> if is a word the specified value; otherwise, <c>false</c>.</returns>
        /// <param name="value">Value.</param>
        /// <param name="includeDigits">If set to <c>true</c> include digits.</param>
        public static bool IsWord(this string value, bool includeDigits = false)
        {
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }

            Regex regex = includeDigits ? DigitWordRegex : LetterWordRegex;
            Match match = regex.Match(value);
            return match.Success;
        }

        /// <summary>
        /// Limit the specified value to maxLength.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="maxLength">Max length.</param>
        public static string Limit(this string value, int maxLength)
        {
            // A negative maxLength is always less than the length, so Substring throws
            // ArgumentOutOfRangeException.
            if (value == null)
            {
                return null;
            }

            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }

            return value;
        }

        /// <summary>
        /// Moves to next word.
        /// </summary>
        /// <returns>The to next word.</returns>
        /// <param name="text">Text.</param>
        /// <param name="includeDigits">If set to <c>true</c> include digits.</param>
        public static string MoveToNextWord(this string text, bool includeDigits = false)
        {
            // A null text throws here. The text is trimmed so that the start-anchored pattern can
            // match the first word.
            text = text.Trim();
            Regex tmpRegex = includeDigits ? DigitWordRegex : LetterWordRegex;
            // The end anchor is dropped, so a match covers only the first word of the trimmed text.
            Match tmpMatch = Regex.Match(text, tmpRegex.ToString().TrimEnd('$'));
            if (tmpMatch.Success)
            {
                // Returns the remainder after the first word with its leading space, e.g. "  Hello
                // world" gives " world". Text that does not begin with a word character gives an
                // empty string.
                return text.Substring(tmpMatch.Index + tmpMatch.Length);
            }

            return string.Empty;
        }

        public static int NumberOfOccurencesOf(this string value, string pattern)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(pattern))
            {
                return 0;
            }

            int count = 0;
            // Matches do not overlap, because the search restarts after each match: "aaaa" with
            // "aa" finds index 0, keeps "aa", finds 0 again, keeps "", and returns 2.
            int index = value.IndexOf(pattern);
            while (index >= 0)
            {
                count += 1;
                value = value.Substring(index + pattern.Length);
                index = value.IndexOf(pattern);
            }

            return count;
        }

        public static string RemoveAllButLastOccurenceOf(this string text, string pattern)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (string.IsNullOrEmpty(pattern))
            {
                return text;
            }

            // No occurrence, or a single one (first offset equals last), leaves nothing to remove.
            if (text.Contains(pattern) == false)
            {
                return text;
            }

            int offsetOfFirst = text.IndexOf(pattern);
            int offsetOfLast = text.LastIndexOf(pattern);
            if (offsetOfFirst == offsetOfLast)
            {
                return text;
            }

            int startIndex = 0;
            StringBuilder result = new StringBuilder();
            while (true)
            {
                // Copies the text between occurrences and skips each pattern. For "a,b,c" with
                // ",", the first pass appends "a", and the next match is the last one, so "b,c" is
                // appended whole, giving "ab,c".
                int offsetOfNext = text.IndexOf(pattern, startIndex);
                if (offsetOfNext == offsetOfLast || offsetOfNext < 0)
                {
                    result.Append(text.Substring(startIndex));
                    break;
                }

                result.Append(text.Substring(startIndex, offsetOfNext - startIndex));
                startIndex = offsetOfNext + pattern.Length;
            }

            return result.ToString();
        }

        /// <summary>
        /// Keeps the first occurrence of pattern and removes every later one: "a,b,c,d" with ","
        /// gives "a,bcd". Text without the pattern is returned unchanged.
        /// </summary>
        public static string KeepFirst(this string text, string pattern)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(pattern))
            {
                return text;
            }

            // Ordinal search, so this matches exact characters, unlike the culture-sensitive
            // IndexOf used by RemoveAllButLastOccurenceOf.
            int offsetOfFirst = text.IndexOf(pattern, StringComparison.Ordinal);
            if (offsetOfFirst < 0)
            {
                return text;
            }

            int restStart = offsetOfFirst + pattern.Length;
            // Only the part after the first match goes through Replace, so the first occurrence
            // itself stays in place.
            return text.Substring(0, restStart) + text.Substring(restStart).Replace(pattern, string.Empty);
        }

        public static string RemoveAtEnd(this string value, string pattern)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            if (value.EndsWith(pattern))
            {
                // LastIndexOf finds the final occurrence, so only one trailing copy is removed:
                // "file.txt.txt" with ".txt" gives "file.txt".
                int lastIndex = value.LastIndexOf(pattern);
                return value.Substring(0, lastIndex);
            }

            return value;
        }

        public static bool StartsWithAnyOf(this string value, params string[] searchValues)
        {
            if (value.IsNullOrEmpty())
            {
                return false;
            }

            // True as soon as any prefix matches. An empty list gives false.
            return searchValues.Any(d => value.StartsWith(d));
        }

        public static T ToEnum<T>(this string value)
            where T : struct
        {
            // Case is ignored, and Enum.TryParse also accepts numeric strings, so "5" parses even
            // if T defines no member with that value.
            if (Enum.TryParse<T>(value, ignoreCase: true, result: out T result) == true)
            {
                return result;
            }

            throw new ArgumentOutOfRangeException($"Unknown {value} value for type {typeof(T).FullName}");
        }

        public static Gender ToGender(this string value)
        {
            switch (value)
            {
                // Exact, case-sensitive codes. "M", null or anything else gives Unknown.
                case "m":
                    return Gender.Male;
                case "f":
                    return Gender.Female;
                default:
                    return Gender.Unknown;
            }
        }

        public static string ToHumanReadable(this string value)
        {
            if (value == null)
            {
                // Null becomes the visible text "NULL", so it can be told apart from an empty
                // string, which stays empty.
                return "NULL";
            }

            if (value == string.Empty)
            {
                return "";
            }

            // Each character is mapped on its own, e.g. "a\tb" becomes a, backslash, t, b.
            return string.Join("", value.Select(d => ToReadableChar(d)).ToArray());
        }

        public static GreetingForm ToGreetingForm(this string value)
        {
            // Uses the same exact, case-sensitive codes as ToGender. Any other value, including
            // null, gives Unknown.
            switch (value)
            {
                case "m":
                    return GreetingForm.Formal;
                case "f":
                    return GreetingForm.Informal;
                default:
                    return GreetingForm.Unknown;
            }
        }

        static string CutAtFirstDot(string word)
        {
            // Keeps only the part before the first dot: "end.x" gives "end", and a word without a
            // dot comes back unchanged.
            int dotIndex = word.IndexOf('.');
            if (dotIndex != -1)
            {
                word = word.Substring(0, dotIndex);
            }

            return word;
        }

        /// <summary>
        /// Truncate the specified text.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="maxLength">Max length.</param>
        /// <param name="overflowSuffix">Overflow suffix.</param>
        public static string Truncate(this string text, int maxLength, string overflowSuffix)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            if (text.Length > maxLength)
            {
                // The suffix is added only when the text is cut, so the result can reach maxLength
                // plus the suffix length: "Hello world", 5, "..." gives "Hello...".
                return text.Substring(0, maxLength) + overflowSuffix;
            }

            return text;
        }

        public static string UnescapeUmlauts(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Only these seven numeric references are turned back. Named entities such as &auml;
            // stay as they are.
            value = value.Replace("&#228;", "ä");
            value = value.Replace("&#246;", "ö");
            value = value.Replace("&#252;", "ü");
            value = value.Replace("&#196;", "Ä");
            value = value.Replace("&#214;", "Ö");
            value = value.Replace("&#220;", "Ü");
            value = value.Replace("&#223;", "ß");
            return value;
        }

        static string ToReadableChar(char d)
        {
            string escaped;
            if (StringExtensions.Symbols.TryGetValue(d, out escaped) == true)
            {
                return escaped;
            }

            if (char.IsControl(d))
            {
                return $"\\u{(int)d:x4}";
            }

            // Any other character, including non-ASCII letters, is kept unchanged.
            return new String(d, 1);
        }
    }
}
