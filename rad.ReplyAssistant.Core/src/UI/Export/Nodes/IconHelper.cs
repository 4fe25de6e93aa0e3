using System;
using System.IO;
using rad.ReplyAssistant.Core.Tools;

namespace rad.ReplyAssistant.Core.UI.Export.Nodes
{
    /// <summary>
    ///   Icons of the export and import nodes. A template's or folder's icon names a file in the
    ///   icon directory (see <see cref="IconTools" />), or is a path of its own.
    /// </summary>
    internal static class IconHelper
    {
        /// <summary>
        ///   Returns whether the icon is named and its file exists.
        /// </summary>
        public static bool IsValidIcon(string icon)
        {
            return !string.IsNullOrEmpty(icon) &&
                   File.Exists(Path.Combine(IconTools.GetIconDirectoryPath(), icon));
        }

        /// <summary>
        ///   Returns the absolute file URI of a valid icon.
        /// </summary>
        public static Uri GetResourceUri(string icon)
        {
            return IconTools.GetIconUri(icon);
        }
    }
}
