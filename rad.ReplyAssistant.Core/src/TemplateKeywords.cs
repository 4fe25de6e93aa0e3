/*
 * Holds a fixed table of template placeholder tokens and translates each token between its
 * canonical form and a spelling for each language. The constructor fills one list with two rows
 * per token: a "NAME" row whose spelling repeats the token and a "DE" row with a German spelling.
 * GetLocalizedKeyword maps a canonical token to the spelling for the current UI culture.
 * GetKeyword maps any listed spelling back to the canonical token, and ExistsLocalizedKeyword
 * tells whether a spelling is listed, so it can guard a GetKeyword call that would otherwise
 * throw. All three methods only read the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core
{
	public class TemplateKeywords
	{
		/// <summary>
		/// Lookups scan this list in insertion order with FirstOrDefault, so if two rows ever share
		/// a key, the earlier row wins. Keep each (Keyword, Language) pair unique, and keep each
		/// LocalizedKeyword unique.
		/// </summary>
		private readonly List<TemplateKeyword> _templateKeywords;

		public TemplateKeywords()
		{
			// Language codes must be uppercase two-letter names to match the ToUpperInvariant
			// comparison in GetLocalizedKeyword. A new language needs one row per token, and any
			// token without a row for that language falls back to its "NAME" row.
			this._templateKeywords = new List<TemplateKeyword>();
			// Each token's "NAME" row repeats the token as its spelling, so GetKeyword maps a
			// canonical token to itself. Every token needs this row, or the fallback in
			// GetLocalizedKeyword finds nothing and the call throws.
			this._templateKeywords.Add(new TemplateKeyword("%FirstName%", "NAME", "%FirstName%"));
			this._templateKeywords.Add(new TemplateKeyword("%FirstName%", "DE", "%Vorname%"));
			this._templateKeywords.Add(new TemplateKeyword("%LastName%", "NAME", "%LastName%"));
			this._templateKeywords.Add(new TemplateKeyword("%LastName%", "DE", "%Nachname%"));
			this._templateKeywords.Add(new TemplateKeyword("%FullName%", "NAME", "%FullName%"));
			this._templateKeywords.Add(new TemplateKeyword("%FullName%", "DE", "%VollerName%"));
			this._templateKeywords.Add(new TemplateKeyword("%EmailAddress%", "NAME", "%EmailAddress%"));
			this._templateKeywords.Add(new TemplateKeyword("%EmailAddress%", "DE", "%EMailAdresse%"));
			this._templateKeywords.Add(new TemplateKeyword("%CompanyName%", "NAME", "%CompanyName%"));
			this._templateKeywords.Add(new TemplateKeyword("%CompanyName%", "DE", "%Firmenname%"));
			this._templateKeywords.Add(new TemplateKeyword("%MailDate%", "NAME", "%MailDate%"));
			this._templateKeywords.Add(new TemplateKeyword("%MailDate%", "DE", "%MailDatum%"));
			this._templateKeywords.Add(new TemplateKeyword("%MailTime%", "NAME", "%MailTime%"));
			this._templateKeywords.Add(new TemplateKeyword("%MailTime%", "DE", "%MailZeit%"));
			this._templateKeywords.Add(new TemplateKeyword("%MailWeekday%", "NAME", "%MailWeekday%"));
			this._templateKeywords.Add(new TemplateKeyword("%MailWeekday%", "DE", "%MailWochentag%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDate%", "NAME", "%CurrentDate%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDate%", "DE", "%AktuellesDatum%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentTime%", "NAME", "%CurrentTime%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentTime%", "DE", "%AktuelleZeit%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentWeekday%", "NAME", "%CurrentWeekday%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentWeekday%", "DE", "%AktuellerWochentag%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDayOfWeek%", "NAME", "%CurrentDayOfWeek%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDayOfWeek%", "DE", "%AktuellerTagDerWoche%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDayOfMonth%", "NAME", "%CurrentDayOfMonth%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDayOfMonth%", "DE", "%AktuellerTagDesMonats%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDayOfYear%", "NAME", "%CurrentDayOfYear%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentDayOfYear%", "DE", "%AktuellerTagDesJahrs%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentWeekOfYear%", "NAME", "%CurrentWeekOfYear%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentWeekOfYear%", "DE", "%AktuelleWocheDesJahrs%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentMonthOfYear%", "NAME", "%CurrentMonthOfYear%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentMonthOfYear%", "DE", "%AktuellerMonatDesJahrs%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentYear%", "NAME", "%CurrentYear%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentYear%", "DE", "%AktuellesJahr%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentYearLong%", "NAME", "%CurrentYearLong%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentYearLong%", "DE", "%AktuellesJahrLang%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentYearShort%", "NAME", "%CurrentYearShort%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentYearShort%", "DE", "%AktuellesJahrKurz%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHour%", "NAME", "%CurrentHour%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHour%", "DE", "%AktuelleStunde%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourLong%", "NAME", "%CurrentHourLong%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourLong%", "DE", "%AktuelleStundeLang%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourShort%", "NAME", "%CurrentHourShort%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourShort%", "DE", "%AktuelleStundeKurz%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentMinute%", "NAME", "%CurrentMinute%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentMinute%", "DE", "%AktuelleMinute%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentSecond%", "NAME", "%CurrentSecond%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentSecond%", "DE", "%AktuelleSekunde%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentMillisecond%", "NAME", "%CurrentMillisecond%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentMillisecond%", "DE", "%AktuelleMillisekunde%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourOfDay%", "NAME", "%CurrentHourOfDay%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourOfDay%", "DE", "%AktuelleStundeDesTages%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourOfDayLong%", "NAME", "%CurrentHourOfDayLong%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourOfDayLong%", "DE", "%AktuelleStundeDesTagesLang%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourOfDayShort%", "NAME", "%CurrentHourOfDayShort%"));
			this._templateKeywords.Add(new TemplateKeyword("%CurrentHourOfDayShort%", "DE", "%AktuelleStundeDesTagesKurz%"));
			this._templateKeywords.Add(new TemplateKeyword("%AttachmentNames%", "NAME", "%AttachmentNames%"));
			this._templateKeywords.Add(new TemplateKeyword("%AttachmentNames%", "DE", "%Anhangsnamen%"));
			this._templateKeywords.Add(new TemplateKeyword("%AttachmentNamesLinebreak%", "NAME", "%AttachmentNamesLinebreak%"));
			this._templateKeywords.Add(new TemplateKeyword("%AttachmentNamesLinebreak%", "DE", "%AnhangsnamenZeilenumbruch%"));
			this._templateKeywords.Add(new TemplateKeyword("%FullSenderName%", "NAME", "%FullSenderName%"));
			this._templateKeywords.Add(new TemplateKeyword("%FullSenderName%", "DE", "%VollerAbsenderName%"));
			this._templateKeywords.Add(new TemplateKeyword("%FullSenderNameOriginal%", "NAME", "%FullSenderNameOriginal%"));
			this._templateKeywords.Add(new TemplateKeyword("%FullSenderNameOriginal%", "DE", "%VollerAbsenderNameOriginal%"));
			this._templateKeywords.Add(new TemplateKeyword("%Language%", "NAME", "%Language%"));
			this._templateKeywords.Add(new TemplateKeyword("%Language%", "DE", "%Sprache%"));
			this._templateKeywords.Add(new TemplateKeyword("%Language_Abbreviation%", "NAME", "%Language_Abbreviation%"));
			this._templateKeywords.Add(new TemplateKeyword("%Language_Abbreviation%", "DE", "%Sprache_Abkürzung%"));
		}

		/// <summary>
		/// Example: under a German UI culture the name "de" becomes "DE", so "%FirstName%" returns
		/// "%Vorname%". Under a French culture there is no "FR" row, so the second search returns
		/// "%FirstName%" from its "NAME" row. Matching is case-sensitive, so "%firstname%" finds no
		/// row and throws.
		/// </summary>
		public string GetLocalizedKeyword(string keyword)
		{
			try
			{
				// The culture is read inside the predicate each time a Keyword matches, so the
				// result follows whatever LocalizationManager reports at call time and nothing is
				// cached between calls.
				TemplateKeyword replacement = this._templateKeywords.FirstOrDefault(d =>
				{
					// For each row with a matching Keyword, this compares the row's Language with
					// the language of the selected (current UI) culture, such as "DE".
					if (d.Keyword == keyword)
						return d.Language == Localization.LocalizationManager.Current.CurrentCulture.TwoLetterISOLanguageName.ToUpperInvariant();
					return false;
				});
				// Otherwise the English row ("NAME") is taken.
				if (replacement == null)
					replacement = this._templateKeywords.FirstOrDefault(d =>
					{
						// Regional cultures share one language row, because "de-AT" and "de-CH"
						// both give "de" as their two-letter name. Beyond that, the only fallback
						// is this "NAME" row.
						if (d.Keyword == keyword)
							return d.Language == "NAME";
						return false;
					});
				// This is reached only when the keyword is not in the table.
				if (replacement == null)
					throw new ArgumentOutOfRangeException("keyword", string.Format("Could not find localized keyword for {0}", keyword));
				return replacement.LocalizedKeyword;
			}
			catch (Exception ex)
			{
				// The bare throw passes the ArgumentOutOfRangeException, or any exception from the
				// culture lookup, to the caller with its original stack trace.
				throw;
			}
		}

		/// <summary>
		/// This reverse lookup searches spellings across every language, whatever the current
		/// culture is. So "%Vorname%" and "%FirstName%" both return "%FirstName%". The match is
		/// exact and case-sensitive.
		/// </summary>
		public string GetKeyword(string localizedKeyword)
		{
			try
			{
				TemplateKeyword replacement = this._templateKeywords.FirstOrDefault(d => d.LocalizedKeyword == localizedKeyword);
				// An unlisted spelling ends here with an ArgumentOutOfRangeException that names
				// the localizedKeyword parameter. Callers that cannot be sure a spelling is listed
				// can check ExistsLocalizedKeyword first.
				if (replacement == null)
					throw new ArgumentOutOfRangeException("localizedKeyword", string.Format("Could not find true keyword for {0}", localizedKeyword));
				// Because every spelling in the table is distinct, at most one row can match, and
				// its canonical token is returned.
				return replacement.Keyword;
			}
			catch (Exception ex)
			{
				// Exceptions from the search or from the not-found check above propagate to the
				// caller unchanged.
				throw;
			}
		}

		/// <summary>
		/// Uses the same exact, case-sensitive match over all languages as GetKeyword, but returns
		/// false instead of throwing. For example, "%Nachname%" gives true and "%Surname%" gives
		/// false, so callers can test a spelling before converting it.
		/// </summary>
		public bool ExistsLocalizedKeyword(string localizedKeyword)
		{
			try
			{
				return this._templateKeywords.Any(d => d.LocalizedKeyword == localizedKeyword);
			}
			catch (Exception ex)
			{
				// A spelling that is not listed never throws here; only an exception raised during
				// the scan itself would reach this rethrow.
				throw;
			}
		}
	}
}
