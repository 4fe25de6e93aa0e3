using System;
using System.Collections.Generic;
using System.Globalization;

namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Addresses, setting names, template engine names and markers shared by the core and the
    /// add-in. The web addresses are only ever opened in the browser or asked for updates.
    /// </summary>
    public static class Constants
    {
        #region Web addresses

        public static readonly Uri Url_ReplyAssistant = new Uri("https://www.vendor.example/ReplyAssistant/");
        public static readonly Uri Url_SupportCenter = new Uri("https://www.vendor.example/ReplyAssistant/support/");
        public static readonly Uri Url_Purchase = new Uri("https://www.vendor.example/ReplyAssistant/purchase/");
        public static readonly Uri Url_Upgrade = new Uri("https://www.vendor.example/ReplyAssistant/upgrade/");
        public static readonly Uri Url_Update = new Uri("https://www.vendor.example/ReplyAssistant/download/");
        public static readonly Uri Url_UpdateCheck = new Uri("https://www.vendor.example/ReplyAssistant/update-check");

        /// <summary>
        /// {0} is the update check address, {1} the requested update version (for example "v1").
        /// </summary>
        public const string Url_UpdateCheck_Query = "{0}?version={1}";

        #endregion

        /// <summary>
        /// Culture whose change log is shown when none exists for the user's culture.
        /// </summary>
        public static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en-US");

        #region Setting names

        /// <summary>
        /// Written by the settings window under this name.
        /// </summary>
        public const string Setting_PerformUpdateCheckAtStartup = "CheckForUpdatesOnStartup";

        /// <summary>
        /// Public versions the user chose to ignore, joined with PublicVersionDelimiter.
        /// </summary>
        public const string Setting_PublicVersionsOfIgnoredUpdates = "PublicVersionsOfIgnoredUpdates";

        public const string PublicVersionDelimiter = ";";

        public const string SettingInstitution = "User.Institution";
        public const string SettingDepartment = "User.Department";
        public const string SettingFullname = "User.Fullname";

        public static class Settings
        {
            public const string ShowMissingAttachmentWarning = "ShowMissingAttachmentWarning";

            /// <summary>
            /// Standard templates (long? ids), under the names the settings window writes.
            /// </summary>
            public static class Persistent
            {
                public const string Reply = "StandardReplyMailTemplateId";
                public const string Forward = "StandardForwardMailTemplateId";
            }
        }

        #endregion

        #region Template engine

        // Names under which the model parts are put into the template context, e.g. $model.X.
        public const string TemplateModelRepresentation = "model";
        public const string TemplateResponseRepresentation = "response";
        public const string TemplateReplyRepresentation = "reply";
        public const string TemplateMailRepresentation = "mail";
        public const string TemplateRepresentation = "template";

        /// <summary>
        /// Start of a field list token such as [$name].
        /// </summary>
        public const string TemplateFieldListMarker = "[$";

        /// <summary>
        /// Start of any template reference such as $fullname.
        /// </summary>
        public const string TemplatePropertyMarker = "$";

        /// <summary>
        /// Field names that are rewritten when written as a property of the context. I_hid stands
        /// for the HTML-escaped form of the literal I_hid, which is turned back after the rewrite.
        /// </summary>
        public static readonly KeywordTable TemplateKeywords = new KeywordTable
        {
            { "I_hid", "I&#95;hid" }
        };

        public sealed class KeywordTable : Dictionary<string, string>
        {
            public bool Contains(string keyword)
            {
                return ContainsKey(keyword);
            }
        }

        #endregion

        #region Markers

        /// <summary>
        /// Where a template wants the cursor after insertion; removed from the inserted text.
        /// </summary>
        public const string CursorMarker = "%Cursor%";

        /// <summary>
        /// HTML that already sets a font keeps it; other HTML is wrapped with FontStyleFormat.
        /// </summary>
        public const string FontStyleMarker = "font-family";

        /// <summary>
        /// {0} is the CSS style, {1} the HTML text.
        /// </summary>
        public const string FontStyleFormat = "<div style=\"{0}\">{1}</div>";

        #endregion

        /// <summary>
        /// Extensions as Path.GetExtension returns them, compared without regard to case.
        /// </summary>
        public static readonly HashSet<string> ImageFileExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".png", ".jpg", ".jpeg", ".gif", ".bmp"
        };
    }
}
