/*
 * Locates an assembly's folder on disk and reads WPF application resources or embedded manifest
 * resources as text.
 */
namespace rad.ReplyAssistant.Core.Tools
{
    #region NameSpace Imports

    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Resources;

    #endregion

    public static class ReflectionHelper
    {
        #region Methods

        public static string GetAssemblyDirectory<T>()
        {
            // CodeBase is a URI string, so LocalPath converts it to a file path before the folder
            // is taken.
            var codeBase = typeof(T).Assembly.CodeBase;
            var uri = new Uri(codeBase);
            var path = uri.LocalPath;
            return Path.GetDirectoryName(path);
        }

        public static string GetApplicationResource(Uri resourceUri)
        {
            StreamResourceInfo streamInfo = Application.GetResourceStream(resourceUri);
            if (null == streamInfo)
            {
                throw new ArgumentException(string.Format("Unable to access packed resource '{0}'", resourceUri), "resourceUri");
            }

            // Encoding comes from a byte-order mark when present. Disposing the reader also closes
            // the resource stream.
            using(var reader = new StreamReader(streamInfo.Stream, true))
            {
                return reader.ReadToEnd();
            }
        }

        public static string GetManifestRersource<T>(string resourceName)
        {
            using (var reader = new StreamReader(GetManifestRersourceStream<T>(resourceName), true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The name must be the full manifest name. An unknown name returns null, which makes the
        /// StreamReader in GetManifestRersource throw.
        /// </summary>
        public static System.IO.Stream GetManifestRersourceStream<T>(string resourceName)
        {
            return typeof(T).Assembly.GetManifestResourceStream(resourceName);
        }

        #endregion
    }
}
