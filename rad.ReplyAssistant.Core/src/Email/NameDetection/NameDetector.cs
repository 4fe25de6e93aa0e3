/*
 * Extracts likely person names from free text with four regular expressions and turns each hit
 * into a Contact whose gender is looked up from the first name. FindNamesInText runs the patterns
 * one after another over the whole text and yields results lazily, so the Unity-injected
 * NameHelper must be set before the sequence is enumerated. A name matched by several patterns is
 * yielded once per match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Unity;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.Email.NameDetection {

	public class NameDetector {

		private static readonly Logger logger;

		private readonly Regex[] regexes;

		/// <summary>
		/// Compared exactly and case-sensitively against the whole first or last name; a hit drops
		/// the match.
		/// </summary>
		private readonly string[] IGNORED_WORDS;

		static NameDetector() {
			logger = LogManager.GetLogger(typeof (NameDetector));
		}

		public NameDetector() {
			IGNORED_WORDS = new [] { "Mehr", "Info", "News", "Wir", "Sie", "Er", "Sie", "Mein", "Dein", "Sie", "Unser", "Dieser", "Jene", "Viele", "Wie", "Vielen", "Denn", "Beste", "Neue", "Wer", "Als", "Auch", "Wie", "Nach", "CCInternetschreibweise", "Unsere", "Und", "Busse","Strengen","Bu","On","Top", "Portal" };
			regexes = new Regex[4];
			// Leading degrees are consumed but not captured. Example: "Anna de Vries" gives first
			// "Anna", particle "de", last "Vries".
			regexes[0] = new Regex(@"\b((?<degree>[\p{Lu}]\p{Ll}*\.(-[\p{Lu}]\p{Ll}*\.)?\s*)|(dr\.\s*)|(Ing\.\s*))*(?<first>\b([\p{Lu}]\p{Ll}[\p{Ll}]+|[\p{Lu}]+))(\s+)(((von\s+((u\.|vom|der)\s+)?)?(?<particle>[\p{Ll}]{2,4})\s+)?(?<last>([\p{Lu}]\p{Ll}+[\p{Ll}]+|[\p{Lu}]+)))\b", RegexOptions.None); // nice one for first and last name and degrees
			regexes[1] = new Regex(@"(\b(?<first>[^\s]{3,})(\s*),(\s+)(?<last>[^\s]{3,}))", RegexOptions.None); // important for: name comma name
			regexes[2] = new Regex(@"((Herr|Frau|Firma|Bürger|Bürgerin|Mitarbeiter|Mitarbeiterin|Leser|Leserin|User|Nutzer|Nutzerin|verehrter|verehrte|Verfechter|Liebe|liebe|Lieber|lieber|Lieb|lieb|Hallo|Sehr geehrte|Sehr geehrter|Hi)(\s+)(?<first>[^\s]{3,})(\s+)(?<last>[^\s]{3,}))(\s+|,)", RegexOptions.None); // important for: salutation name
			regexes[3] = new Regex(@"((?<first>[^\s]{3,})(\s+)(?<last>[^\s]{3,}))((\s+)(Herr|Frau))", RegexOptions.None); // important for: name salutation
		}

		[Dependency]
		public NameHelper NameHelper {get;set;}

		/// <summary>
		/// Patterns without a particle group leave Predicate as an empty string.
		/// </summary>
		public IEnumerable<Contact> FindNamesInText(string text, int maximumNumberOfWordsToProcess) {
			foreach (var regex in regexes) {
				var matches = regex.Matches(text).OfType<Match>();
				foreach (Match match in matches) {
					string first = match.Groups["first"].Value;
					string last = match.Groups["last"].Value;
					string particle = match.Groups["particle"].Value;
					Gender gender = Gender.Unknown;

					if (string.IsNullOrEmpty(first) ||string.IsNullOrEmpty(last)) {
						continue;
					}
					if (IGNORED_WORDS.Contains(first) || IGNORED_WORDS.Contains(last)) {
						continue;
					}

					gender = NameHelper.GetGender(first);

					Contact contact = new Contact(first, last, gender);
					contact.Predicate = particle;
					yield return contact;
				}
			}
		}

	}

}
