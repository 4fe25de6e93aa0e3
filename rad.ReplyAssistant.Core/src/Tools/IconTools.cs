/*
 * Builds icon file paths inside an Icons folder under the directory that ReflectionHelper reports
 * for ApplicationManager's assembly. If the requested file is absent, a default image is used
 * instead.
 */
using System;
using System.IO;

namespace rad.ReplyAssistant.Core.Tools
{
    public static class IconTools
    {
        #region [ Members ]

        /// <summary>
        /// Fallback file name used by GetIconPath; whether this file exists is not checked.
        /// </summary>
        private static readonly string _DefaultIconFileName = "noicon.png";

        #endregion

        public static string GetIconDirectoryPath()
        {
            try
            {
                return Path.Combine(
                    ReflectionHelper.GetAssemblyDirectory<ApplicationManager>(),
                    "Icons");
            }
            catch (Exception e) { e.Log(); throw; }
        }

        public static string GetIconPath(string iconName)
        {
            string iconFile = default(string);

            try
            {
                // Null or empty names give null rather than the fallback icon.
                if (string.IsNullOrEmpty(iconName)) { return null; }
                iconFile = Path.Combine(
                    GetIconDirectoryPath(),
                    iconName);

                if (File.Exists(iconFile)) { return iconFile; }
                return Path.Combine(GetIconDirectoryPath(), _DefaultIconFileName);
            }
            catch (Exception e) { e.Log(iconName, iconFile); throw; }
        }

        public static Uri GetIconUri(string iconName)
        {
            string iconFile = default(string);

            try
            {
                if (string.IsNullOrEmpty(iconName)) { return null; }
                iconFile = GetIconPath(iconName);
                // UriKind.Absolute makes the constructor throw if the path from GetIconPath is not
                // absolute; the exception is then logged and rethrown.
                return new Uri(iconFile, UriKind.Absolute);
            }
            catch (Exception e) { e.Log(iconName, iconFile); throw; }
        }

    }
}
