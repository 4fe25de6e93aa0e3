using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Unity;
using rad.ReplyAssistant.Core.Email.NameDetection;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.Email
{
    /// <summary>
    /// Reads a mail message: its language, whether it is written in the formal or the informal form,
    /// who wrote it (whom a reply greets), whom a reply goes to, and whether it mentions an
    /// attachment. The form, the name and the attachment words are read from the text before the
    /// quoted original mail only.
    /// </summary>
    public class EmailAnalyzer
    {

        #region /* ------ CONSTANTS AND STATIC FIELDS AND PROPERTIES -------------------------- */

        private const int MaximumNumberOfWordsToProcess = 500;

        /// <summary>
        /// Lines Outlook puts above the quoted original of a reply or forward.
        /// </summary>
        private static readonly string[] _dividerTexts = new[]
            {
                "-----Original Message-----",
                "-----Ursprüngliche Nachricht-----",
                "________________________________"
            };

        private static readonly Regex _attachmentIdentifierRegEx = new Regex(@"\b(anbei|angehängt|beigefügt|beiliegend|im anhang|in der anlage|attached|attachments?|enclosed)\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        // Salutations and closings of the formal form; titles and the polite pronouns (capitalized
        // only in that form) count apart.
        private static readonly Regex _formalRegEx = new Regex(@"\b(sehr geehrte[rs]?|sehr verehrte[rs]?|mit freundlichen grüßen|hochachtungsvoll|yours (sincerely|faithfully)|kind regards|dear (sir|madam))", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        // A title with a name: "Frau Müller", "Herr Peter Schmidt", "Mr. Smith".
        private static readonly Regex _titleNameRegEx = new Regex(@"\b(?<title>Frau|Herr|Mrs?|Ms|Miss)\b\.?[ \t]+((?<first>\p{Lu}\p{L}+)[ \t]+)?(?<last>\p{Lu}\p{L}+)", RegexOptions.Compiled);

        private static readonly Regex _formalPronounRegEx = new Regex(@"\b(Sie|Ihnen|Ihre?[mnrs]?)\b", RegexOptions.Compiled);

        private static readonly Regex _informalRegEx = new Regex(@"\b(hallo|hi|hey|liebe[rs]?|servus|moin|viele grüße|liebe grüße|lg|cheers|du|dich|dir|deine?[mnrs]?|euch|eure?[mnrs]?)\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Dictionary<string, Gender> _titles = new Dictionary<string, Gender>(StringComparer.OrdinalIgnoreCase)
            {
                { "Frau", Gender.Female },
                { "Herr", Gender.Male },
                { "Mr", Gender.Male },
                { "Mrs", Gender.Female },
                { "Ms", Gender.Female },
                { "Miss", Gender.Female }
            };

        private static readonly Regex _emailAddressRegEx = new Regex(@"[\w.+-]+@[\w-]+(\.[\w-]+)+", RegexOptions.Compiled);

        #endregion
        #region /* ------ PUBLIC PROPERTIES --------------------------------------------------- */

        [Dependency]
        public LanguageDetector LanguageDetector { get; set; }

        [Dependency]
        public NameDetector NameDetector { get; set; }

        [Dependency]
        public NameHelper NameHelper { get; set; }

        #endregion
        #region /* ------ PUBLIC FUNCTIONS --------------------------------------------------- */

        /// <summary>
        /// The language of subject and body as a specific culture ("de" gives de-DE). A text
        /// whose language isn't detected gives the message's culture, else the UI culture.
        /// </summary>
        public CultureInfo AnalyzeEmail(MailMessage mailMessage)
        {
            var text = string.Join(" ", mailMessage.Subject, GetNewTextOrWholeBody(mailMessage.Body));

            var language = string.IsNullOrWhiteSpace(text) ? null : LanguageDetector.DetectLanguage(text);
            if (language != null)
            {
                try
                {
                    return CultureInfo.CreateSpecificCulture(language.Replace('_', '-'));
                }
                catch (ArgumentException)
                {
                    // A code without a culture of its own falls back as undetected.
                }
            }

            return mailMessage.Culture ?? CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// True when the text uses a word that mentions an attachment ("anbei", "attached", ...).
        /// </summary>
        public bool ContainsAttachmentIdentifier(string body)
        {
            return !string.IsNullOrEmpty(body) && _attachmentIdentifierRegEx.IsMatch(body);
        }

        /// <summary>
        /// Formal or informal, by the salutations, closings, titles and pronouns of either form
        /// in the new text (the quoted original when there is no new text); Unknown on a tie.
        /// </summary>
        public GreetingForm DetectFormOfGreeting(MailMessage mailMessage)
        {
            var text = GetNewTextOrWholeBody(mailMessage.Body);

            if (string.IsNullOrEmpty(text))
            {
                return GreetingForm.Unknown;
            }

            // A salutation or closing weighs twice a pronoun, a title thrice: "Hallo Herr Schmidt"
            // is formal.
            var formal = 2 * _formalRegEx.Matches(text).Count + 3 * _titleNameRegEx.Matches(text).Count + _formalPronounRegEx.Matches(text).Count;
            var informal = 2 * _informalRegEx.Matches(text).Count;

            if (formal == informal)
            {
                return GreetingForm.Unknown;
            }

            return formal > informal ? GreetingForm.Formal : GreetingForm.Informal;
        }

        /// <summary>
        /// The person who wrote the mail, whom a reply greets: a title with a name in the closing
        /// lines (the last three lines of the new text below the salutation), else a name
        /// NameDetector finds in one of them that has a known first or last name; else the
        /// message's FromName. Null when none is found. Without detectNameInBody only FromName is
        /// read.
        /// </summary>
        public Contact DetectToNameInBody(MailMessage mailMessage, bool detectNameInBody)
        {
            Contact contact = null;

            if (detectNameInBody)
            {
                var text = GetNewText(mailMessage.Body);

                if (!string.IsNullOrWhiteSpace(text))
                {
                    var lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(line => line.Trim().Length > 0).Skip(1).ToList();
                    var closing = lines.Skip(lines.Count - 3).ToList();

                    var titleName = _titleNameRegEx.Match(string.Join(Environment.NewLine, closing));
                    if (titleName.Success)
                    {
                        var title = titleName.Groups["title"].Value;
                        var firstname = titleName.Groups["first"].Success ? titleName.Groups["first"].Value : null;
                        return CreateContact(title, firstname, titleName.Groups["last"].Value, _titles[title]);
                    }

                    contact = closing.SelectMany(line => NameDetector.FindNamesInText(line, MaximumNumberOfWordsToProcess))
                                          .Select(found => CreateAddressee(found.Firstname, found.Lastname))
                                          .FirstOrDefault(found => found != null);
                }
            }

            return contact ?? GetContactFromDisplayName(mailMessage.FromName);
        }

        /// <summary>
        /// A stable id of the message, made from its sender address, subject and received date.
        /// </summary>
        public string GetMessageIdFromMailMessage(MailMessage mailMessage)
        {
            var key = string.Join("|",
                (mailMessage.FromEmailAddress ?? string.Empty).ToLowerInvariant(),
                mailMessage.Subject,
                mailMessage.ReceivedDate.HasValue ? mailMessage.ReceivedDate.Value.ToString("o", CultureInfo.InvariantCulture) : string.Empty);

            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(key)).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// The addresses a reply to the message goes to: every e-mail address in its sender
        /// address field.
        /// </summary>
        public List<string> GetRecipients(MailMessage mailMessage)
        {
            return _emailAddressRegEx.Matches(mailMessage.FromEmailAddress ?? string.Empty)
                                     .Cast<Match>()
                                     .Select(match => match.Value)
                                     .Distinct(StringComparer.OrdinalIgnoreCase)
                                     .ToList();
        }

        #endregion
        #region /* ------ PRIVATE FUNCTIONS -------------------------------------------------- */

        /// <summary>
        /// A contact from a name pair as NameDetector finds it, or null when it is no name: a
        /// title with a last name ("Frau Müller"), or a known first name with an optional last
        /// name, or an unknown first name with a known last name. A first name ending in
        /// punctuation ("John,") ends the name, and a word in lower case is no name.
        /// </summary>
        private Contact CreateAddressee(string firstname, string lastname)
        {
            string title = null;
            Gender gender;

            var nameEnds = !string.IsNullOrEmpty(firstname) && char.IsPunctuation(firstname[firstname.Length - 1]);
            firstname = TrimName(firstname);
            lastname = nameEnds ? null : TrimName(lastname);

            if (firstname == null)
            {
                return null;
            }

            if (_titles.TryGetValue(firstname, out gender))
            {
                if (lastname == null)
                {
                    return null;
                }

                title = firstname;
                firstname = null;
            }
            else
            {
                if (!NameHelper.IsFirstname(firstname) && !(lastname != null && NameHelper.IsLastname(lastname)))
                {
                    return null;
                }

                gender = NameHelper.GetGender(firstname);
            }

            return CreateContact(title, firstname, lastname, gender);
        }

        private static Contact CreateContact(string title, string firstname, string lastname, Gender gender)
        {
            var contact = new Contact(title, firstname, lastname, gender);
            contact.Fullname = string.Join(" ", new[] { title, firstname, lastname }.Where(part => !string.IsNullOrEmpty(part)));
            return contact;
        }

        private Contact GetContactFromDisplayName(string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName) || displayName.Contains("@"))
            {
                return null;
            }

            // "Müller, Anna" is read as "Anna Müller"; titles in front ("Dr.", "Prof.") are skipped.
            var parts = displayName.Split(',');
            var words = (parts.Length == 2 ? parts[1] + " " + parts[0] : displayName).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).SkipWhile(word => word.EndsWith(".")).ToArray();

            return words.Length == 0 ? null : CreateAddressee(words[0], words.Length > 1 ? words[words.Length - 1] : null);
        }

        /// <summary>
        /// The body up to the first divider text (ignoring case), or the whole body.
        /// </summary>
        internal string GetNewText(string body)
        {
            if (string.IsNullOrEmpty(body))
            {
                return body;
            }

            var index = _dividerTexts.Select(divider => body.IndexOf(divider, StringComparison.OrdinalIgnoreCase))
                                     .Where(found => found >= 0)
                                     .DefaultIfEmpty(body.Length)
                                     .Min();
            return body.Substring(0, index);
        }

        private string GetNewTextOrWholeBody(string body)
        {
            var text = GetNewText(body);
            return string.IsNullOrWhiteSpace(text) ? body : text;
        }

        /// <summary>
        /// The word without surrounding punctuation, or null when it isn't capitalized.
        /// </summary>
        private static string TrimName(string name)
        {
            name = name?.Trim().Trim(',', ';', ':', '!', '?', '.', '"', '\'', '(', ')');
            return string.IsNullOrEmpty(name) || !char.IsUpper(name[0]) ? null : name;
        }

        #endregion

    }
}
