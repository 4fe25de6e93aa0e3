// Stand-in for NLangDetect: detects the language of the appended text from the factory's profiles. The text is cut
// into words (runs of letters), and each word, with a space before and after it, into its n-grams of 1 to 3
// characters. Each profile scores the sum of log((freq + 0.5) / (n_words[n-1] + 0.5 * V)) over the n-grams that any
// profile knows (looked up as written, then in lower case; V: how many n-grams of that length the profiles know
// together); the best score wins. No letters, no known n-gram or a winner whose name is no Language gives null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLangDetect.Core.Utils;

namespace NLangDetect.Core
{
    public class Detector
    {
        private const int MaxGram = 3;
        private const double Smoothing = 0.5;

        private readonly List<LangProfile> _profiles;
        private readonly double[][] _totals;
        private readonly StringBuilder _text = new StringBuilder();

        internal Detector(List<LangProfile> profiles)
        {
            _profiles = profiles;
            // The smoothing counts every n-gram of that length any profile knows, so all profiles share one vocabulary.
            var vocabulary = Enumerable.Range(1, MaxGram)
                                       .Select(n => profiles.SelectMany(p => p.freq.Keys).Where(k => k.Length == n).Distinct().Count())
                                       .ToArray();
            _totals = profiles.Select(p => Enumerable.Range(1, MaxGram).Select(n => Total(p, n) + Smoothing * Math.Max(1, vocabulary[n - 1])).ToArray())
                              .ToArray();
        }

        public void Append(string text)
        {
            _text.Append(' ').Append(text);
        }

        public Language? Detect()
        {
            var grams = CountGrams(_text.ToString());
            if (grams.Count == 0 || _profiles.Count == 0)
                return null;

            var scores = new double[_profiles.Count];
            bool anyKnown = false;
            foreach (var gram in grams)
            {
                string key = Known(gram.Key);
                if (key == null)
                    continue;
                anyKnown = true;
                for (int p = 0; p < _profiles.Count; p++)
                {
                    int count;
                    _profiles[p].freq.TryGetValue(key, out count);
                    scores[p] += gram.Value * Math.Log((count + Smoothing) / _totals[p][key.Length - 1]);
                }
            }
            if (!anyKnown)
                return null;

            int best = 0;
            for (int p = 1; p < scores.Length; p++)
            {
                if (scores[p] > scores[best])
                    best = p;
            }

            Language language;
            string name = (_profiles[best].name ?? string.Empty).Replace('-', '_');
            if (!Enum.TryParse(name, true, out language) || !Enum.IsDefined(typeof(Language), language))
                return null;
            return language;
        }

        // The n-gram as a profile knows it: as written, else in lower case; null if no profile knows it.
        private string Known(string gram)
        {
            if (_profiles.Any(p => p.freq.ContainsKey(gram)))
                return gram;
            string lower = gram.ToLowerInvariant();
            return lower != gram && _profiles.Any(p => p.freq.ContainsKey(lower)) ? lower : null;
        }

        private static double Total(LangProfile profile, int length)
        {
            return profile.n_words != null && profile.n_words.Length >= length
                       ? profile.n_words[length - 1]
                       : profile.freq.Where(f => f.Key.Length == length).Sum(f => (double)f.Value);
        }

        private static Dictionary<string, int> CountGrams(string text)
        {
            var grams = new Dictionary<string, int>();
            var word = new StringBuilder();
            foreach (char c in text + " ")
            {
                if (char.IsLetter(c))
                {
                    word.Append(c);
                    continue;
                }
                if (word.Length == 0)
                    continue;

                string padded = " " + word + " ";
                for (int n = 1; n <= MaxGram; n++)
                {
                    for (int i = 0; i + n <= padded.Length; i++)
                    {
                        string gram = padded.Substring(i, n);
                        if (gram == " ")
                            continue;
                        int count;
                        grams.TryGetValue(gram, out count);
                        grams[gram] = count + 1;
                    }
                }
                word.Clear();
            }
            return grams;
        }
    }
}
