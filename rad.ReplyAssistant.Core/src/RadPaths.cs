using System;
using System.IO;

namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Folders the add-in keeps its files in.
    /// </summary>
    public static class RadPaths
    {
        private static string _commonApplicationDataFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ReplyAssistant");

        /// <summary>
        /// The folder of the database file Data.sdf, shared by all users of the machine. A host or
        /// a test may point it at a folder of its own before the database is opened.
        /// </summary>
        public static string CommonApplicationDataFolder
        {
            get { return _commonApplicationDataFolder; }
            set { _commonApplicationDataFolder = value; }
        }
    }
}
