using System.Globalization;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Office.Core;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// What the Outlook the add-in runs in offers: read from the add-in module's host.
    /// </summary>
    public class OutlookEnvironment
    {
        private static readonly OutlookEnvironment _current = new OutlookEnvironment();

        public static OutlookEnvironment Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Inline responses (answering in the reading pane) came with Outlook 2013, version 15.
        /// </summary>
        public bool HasInlineResponse
        {
            get { return ADXAddinModule.CurrentInstance.HostMajorVersion >= 15; }
        }

        /// <summary>
        /// The culture of Outlook's user interface language (for example de-DE), the language a
        /// new mail is written in.
        /// </summary>
        public CultureInfo DefaultCulture
        {
            get
            {
                LanguageSettings languageSettings = null;
                try
                {
                    languageSettings = ((Microsoft.Office.Interop.Outlook._Application)ADXAddinModule.CurrentInstance.HostApplication).LanguageSettings;
                    return CultureInfo.GetCultureInfo(languageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI));
                }
                finally
                {
                    if (languageSettings != null)
                    {
                        Marshal.ReleaseComObject(languageSettings);
                    }
                }
            }
        }
    }
}
