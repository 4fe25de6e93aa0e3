using System;
using System.Diagnostics;

namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Opens the online user guide in the browser, as the other help and website buttons do.
    /// </summary>
    public static class HelpManager
    {
        private static readonly Uri HelpBaseUri = new Uri("https://docs.example/ReplyAssistant/");
        private const string UserGuideTocPage = "README.md";

        public static void ShowUserGuideToc()
        {
            ShowHelp(UserGuideTocPage);
        }

        public static void ShowHelp()
        {
            ShowUserGuideToc();
        }

        /// <summary>
        /// The topic is a full address, or a page (with an optional #anchor) relative to the user
        /// guide, e.g. "BulkSendMail.htm".
        /// </summary>
        public static void ShowHelp(string topic)
        {
            Process.Start(GetHelpUri(topic).ToString());
        }

        internal static Uri GetHelpUri(string topic)
        {
            Uri address;
            if (Uri.TryCreate(topic, UriKind.Absolute, out address))
            {
                return address;
            }
            return new Uri(HelpBaseUri, topic);
        }
    }
}
