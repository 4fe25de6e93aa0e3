/*
 * Reads Outlook's saved compose and reply styles from the current user's registry and pulls font
 * details or a style name out of them. Each public method probes the MailSettings key for Office
 * 14.0, 15.0 and 16.0 in that order. It stops at the first version whose value decodes and matches
 * the style pattern. The font getters scan the raw stored text, while the style getters return
 * only the quoted name. When no version matches, the fixed default name is used instead.
 */
namespace rad.ReplyAssistant.Core.Tools
{
    #region NameSpace Imports

    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;

    #endregion

    #region Class OfficeHelper

    public class OfficeHelper
    {
        #region Vars

        /// <summary>
        /// This is the fallback when no registry value matches. The font getters also scan it as
        /// text, so they then find no font and return null.
        /// </summary>
        private static readonly string _defaultComposeStyle = "MsoNormal";

        #endregion

        #region Methods

        public string GetOutlookComposeStyleFontFamily()
        {
            // The text is the whole registry value, not the extracted name, so any font
            // declarations are still in it.
            String outlookComposeStyle = this.GetOutlookComposeStyleHtml();
            // The lazy capture stops at the first semicolon, and case is ignored: "FONT-FAMILY:
            // Calibri;" gives "Calibri".
            Match composeFontFamilyMatch = Regex.Match(outlookComposeStyle, @"(?i)FONT-FAMILY:\s*(.*?);");
            if (composeFontFamilyMatch.Success)
            {
                return composeFontFamilyMatch.Groups[1].Value;
            }
            
            return null;
        }

        private string GetOutlookComposeStyleHtml()
        {
            // A version counts only if ExtractComposeStyle also finds a style name in its value;
            // otherwise the next version is tried.
            for (int i = 14; i <= 16; i++)
            {
                string styleValue;
                string composeStyle;
                if (ReadComposStyleRegistry(string.Format(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\{0}.0\Common\MailSettings", i), @"NewStyleHtml", out styleValue)
                    && ExtractComposeStyle(styleValue, out composeStyle))
                {
                    return styleValue;
                }
            }
            return _defaultComposeStyle;
        }

        public Decimal? GetOutlookComposeStyleFontSize()
        {
            String outlookComposeStyle = this.GetOutlookComposeStyleHtml();
            // Only point sizes followed by a semicolon match: "font-size:10.5pt;" gives "10.5",
            // while sizes in other units leave the result null.
            Match composeFontSizeMatch = Regex.Match(outlookComposeStyle, @"(?i)FONT-SIZE:\s*(?<FontSize>(\d+)(\.\d+)?)pt;");
            if (composeFontSizeMatch.Success)
            {
                Decimal fontSize;
                if (Decimal.TryParse(composeFontSizeMatch.Groups["FontSize"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fontSize))
                {
                    return fontSize;
                }
            }
            
            return null;
        }

        public string GetOutlookComposeStyle()
        {
            bool success = false;

            string composeStyle;
            // The first success wins, so a value under an older version hides one under a newer
            // version.
            success = TryReadComposeStyle(14, out composeStyle);
            if (!success)
            {
                success = TryReadComposeStyle(15, out composeStyle);
            }
            if (!success)
            {
                success = TryReadComposeStyle(16, out composeStyle);
            }
            if (success)
            {
                return composeStyle;
            }
            return _defaultComposeStyle;
        }

        public string GetOutlookReplyStyle()
        {
            bool success = false;

            string composeStyle;
            success = TryReadReplyStyle(14, out composeStyle);
            if (!success)
            {
                success = TryReadReplyStyle(15, out composeStyle);
            }
            if (!success)
            {
                success = TryReadReplyStyle(16, out composeStyle);
            }
            if (success)
            {
                return composeStyle;
            }
            return _defaultComposeStyle;
        }

        private bool ExtractComposeStyle(string styleValue, out string composeStyle)
        {
            // The match needs font-family, then font-size, then a single-quoted run of word
            // characters, dots or whitespace, all on one line, since '.' does not cross newlines
            // and Multiline only affects ^ and $. For "font-family:Arial;font-size:11pt;x:'Body
            // Text'" the result is "Body Text".
            Match composeStyleMatch = Regex.Match(styleValue, @"font-family:.+?font-size:.+?'([.\s\w\d]+)'", RegexOptions.Multiline);
            if (composeStyleMatch.Success)
            {
                composeStyle = composeStyleMatch.Groups[1].Value;
                return true;
            }
            else
            {
                composeStyle = "";
                return false;
            }
        }

        private bool TryReadComposeStyle(int officeMajorVersion, out string composeStyle)
        {
            // This stays null when the registry read fails, and becomes empty when a value is read
            // but no style is found.
            composeStyle = null;

            string styleValue;
            if (ReadComposStyleRegistry(string.Format(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\{0}.0\Common\MailSettings", officeMajorVersion), @"NewStyleHtml", out styleValue))
            {
                if (ExtractComposeStyle(styleValue, out composeStyle))
                {
                    return true;
                }
            }

            return false;
        }

        private bool TryReadReplyStyle(int officeMajorVersion, out string composeStyle)
        {
            composeStyle = null;

            string styleValue;
            if (ReadComposStyleRegistry(string.Format(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\{0}.0\Common\MailSettings", officeMajorVersion), @"ReplyStyleHtml", out styleValue))
            {
                if (ExtractComposeStyle(styleValue, out composeStyle))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registry.GetValue gives null for a missing key or value name. The as-cast also gives
        /// null for values that are not binary.
        /// </summary>
        private bool ReadComposStyleRegistry(string keyPath, string keyName, out string composeStyle)
        {
            composeStyle = null;
            byte[] newStyleHtmlBytes;
            String styleValue;

            // Any exception from the read is treated as no value and yields false.
            try
            {
                newStyleHtmlBytes = Registry.GetValue(keyPath, keyName, null) as byte[];

                if (newStyleHtmlBytes != null)
                {
                    // ASCII decoding turns each byte above 127 into '?'.
                    styleValue = System.Text.Encoding.ASCII.GetString(newStyleHtmlBytes);

                    if (!string.IsNullOrEmpty(styleValue))
                    {
                        composeStyle = styleValue;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion //Methods
    }

    #endregion
}
