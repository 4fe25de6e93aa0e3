// Stand-in for FlexCel: a cell format (only its number format) and the formatting of a cell value with an Excel
// number format, as a sheet shows it: sections "positive;negative;zero;text", [Color] and [$symbol-locale] tags,
// quoted and \-escaped literals, _x spacing and *x fill, date/time codes (y, m, d, h, s, AM/PM) and number codes
// (0 # , . % E+), in the current culture. "General" shows up to 11 significant digits.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    public class TFlxFormat
    {
        public TFlxFormat(string format)
        {
            Format = format;
        }

        /// <summary>The number format, e.g. "General", "0.00" or "dd/mm/yyyy".</summary>
        public string Format { get; private set; }
    }

    public static class TFlxNumberFormat
    {
        private static readonly Regex Bracket = new Regex(@"\[([^\]]*)\]");

        /// <summary>The value as text with the format; color becomes the format's [Color], if it names one.</summary>
        public static string FormatValue(object value, string format, ref Color color, XlsFile workbook)
        {
            if (value == null)
                return string.Empty;
            if (value is bool)
                return (bool)value ? "TRUE" : "FALSE";

            var sections = SplitSections(string.IsNullOrEmpty(format) ? "General" : format);
            var text = value as string;
            if (text != null)
            {
                string textSection = sections.Count > 3 ? sections[3] : null;
                return textSection != null && textSection.Contains("@") ? Literal(Tags(textSection, ref color)).Replace("@", text) : text;
            }

            if (value is DateTime)
                return FormatDate((DateTime)value, Tags(sections[0], ref color));

            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            string section = sections[0];
            if (number < 0 && sections.Count > 1)
            {
                section = sections[1];
                number = -number;
            }
            else if (number == 0 && sections.Count > 2)
            {
                section = sections[2];
            }
            section = Tags(section, ref color);

            if (section.Trim().Length == 0 || section.Trim().Equals("General", StringComparison.OrdinalIgnoreCase))
                return FormatGeneral(number);
            if (IsDate(section))
                return FormatDate(DateTime.FromOADate(number), section);
            return number.ToString(NetNumberFormat(section), CultureInfo.CurrentCulture);
        }

        private static string FormatGeneral(double number)
        {
            double magnitude = Math.Abs(number);
            if (magnitude != 0 && (magnitude >= 1e11 || magnitude < 1e-9))
                return number.ToString("0.#####E+00", CultureInfo.CurrentCulture);
            int integerDigits = magnitude < 1 ? 1 : (int)Math.Floor(Math.Log10(magnitude)) + 1;
            return Math.Round(number, Math.Max(0, 10 - integerDigits)).ToString("0.##########", CultureInfo.CurrentCulture);
        }

        // The sections of a format, split on ';' outside quotes, brackets and escapes.
        private static List<string> SplitSections(string format)
        {
            var sections = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, bracketed = false;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c == '\\' && !quoted && i + 1 < format.Length)
                {
                    current.Append(c).Append(format[++i]);
                    continue;
                }
                if (c == '"')
                    quoted = !quoted;
                else if (c == '[' && !quoted)
                    bracketed = true;
                else if (c == ']' && !quoted)
                    bracketed = false;
                else if (c == ';' && !quoted && !bracketed)
                {
                    sections.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            sections.Add(current.ToString());
            return sections;
        }

        // Takes out the [...] tags: a color name sets color, [$€-407] leaves its symbol, [h]/[m]/[s] their code.
        private static string Tags(string section, ref Color color)
        {
            Color found = color;
            string result = Bracket.Replace(section, m =>
            {
                string tag = m.Groups[1].Value;
                if (tag.StartsWith("$", StringComparison.Ordinal))
                {
                    int dash = tag.IndexOf('-');
                    return "\"" + (dash < 0 ? tag.Substring(1) : tag.Substring(1, dash - 1)) + "\"";
                }
                if (Regex.IsMatch(tag, "^(h+|m+|s+)$", RegexOptions.IgnoreCase))
                    return tag;
                var named = Color.FromName(tag);
                if (named.IsKnownColor)
                    found = named;
                return string.Empty;
            });
            color = found;
            return result;
        }

        // _x (the width of x) becomes a space, *x (fill with x) nothing.
        private static string Literal(string section)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < section.Length; i++)
            {
                char c = section[i];
                if (c == '"')
                    quoted = !quoted;
                if (!quoted && (c == '_' || c == '*') && i + 1 < section.Length)
                {
                    if (c == '_')
                        sb.Append(' ');
                    i++;
                    continue;
                }
                if (!quoted && c == '\\' && i + 1 < section.Length)
                {
                    sb.Append(c).Append(section[++i]);
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static bool IsDate(string section)
        {
            string codes = Regex.Replace(section, "\"[^\"]*\"|\\\\.", string.Empty);
            return Regex.IsMatch(codes, "[yYdDhHsS]|[mM]");
        }

        private static string NetNumberFormat(string section)
        {
            // .NET's custom numeric format has the same 0 # , . % E+ codes and takes "..." and \x literals.
            return Literal(section).Replace("@", string.Empty);
        }

        private static string FormatDate(DateTime value, string section)
        {
            string format = Literal(section);
            bool twelveHours = Regex.IsMatch(format, "AM/PM|A/P", RegexOptions.IgnoreCase);
            var sb = new StringBuilder();
            bool afterHour = false;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                int run = 1;
                while (i + run < format.Length && char.ToLowerInvariant(format[i + run]) == char.ToLowerInvariant(c) && char.IsLetter(c))
                    run++;
                char lower = char.ToLowerInvariant(c);

                if (c == '"')
                {
                    int end = format.IndexOf('"', i + 1);
                    if (end < 0)
                        end = format.Length - 1;
                    sb.Append('\'').Append(format.Substring(i + 1, end - i - 1).Replace("'", "\\'")).Append('\'');
                    i = end;
                    continue;
                }
                if (c == '\\' && i + 1 < format.Length)
                {
                    sb.Append('\\').Append(format[++i]);
                    continue;
                }
                if (string.Compare(format, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sb.Append("tt");
                    i += 4;
                    continue;
                }
                if (string.Compare(format, i, "A/P", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sb.Append('t');
                    i += 2;
                    continue;
                }

                switch (lower)
                {
                    case 'y':
                        sb.Append(run <= 2 ? "yy" : "yyyy");
                        break;
                    case 'd':
                        sb.Append('d', Math.Min(run, 4));
                        break;
                    case 'h':
                        sb.Append(twelveHours ? 'h' : 'H', Math.Min(run, 2));
                        afterHour = true;
                        break;
                    case 's':
                        sb.Append('s', Math.Min(run, 2));
                        afterHour = false;
                        break;
                    case 'm':
                        // m after an hour or before a second is minutes, else month.
                        string rest = format.Substring(i + run).TrimStart(' ', ':', ']', '[');
                        bool minutes = run <= 2 && (afterHour || rest.StartsWith("s", StringComparison.OrdinalIgnoreCase));
                        sb.Append(minutes ? 'm' : 'M', Math.Min(run, 4));
                        afterHour = false;
                        break;
                    case '0':
                        sb.Append('f', run);
                        break;
                    default:
                        if (char.IsLetter(c))
                            sb.Append('\\').Append(c);
                        else
                            sb.Append(c);
                        run = 1;
                        break;
                }
                i += run - 1;
            }
            string result = sb.ToString();
            return value.ToString(result.Length == 1 ? "%" + result : result, CultureInfo.CurrentCulture);
        }
    }
}
