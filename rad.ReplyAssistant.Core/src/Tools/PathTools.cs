/*
 * Builds the app's per-user local data folder path and converts between absolute directory paths
 * and relative ones. MakeRelativePath goes through Uri to compute the relative form, then maps it
 * back to native separators.
 */
namespace rad.ReplyAssistant.Core.Tools
{
    #region NameSpace Imports

    using System;
    using System.IO;

    #endregion

    public static class PathTools
    {
        #region Methods

        public static string GetLocalAppPath()
        {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"rad\ReplyAssistant");
        }

        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException("toPath");
            }

            // A trailing separator makes Uri treat both paths as directories. Without it, the last
            // segment would count as a file name and the result would be off by one level.
            if (!fromPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fromPath += Path.DirectorySeparatorChar;
            }

            if (!toPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                toPath += Path.DirectorySeparatorChar;
            }

            if (fromPath == toPath)
            {
                return string.Empty;
            }

            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            String relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            string winPath = relativePath.Replace(@"file:///", "").Replace('/', Path.DirectorySeparatorChar);
            if (winPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                winPath = winPath.Substring(0, winPath.Length - 1);
            }

            return winPath;
        }

        #endregion
    }
}
