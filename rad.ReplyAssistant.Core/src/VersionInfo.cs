using System;

namespace rad.ReplyAssistant.Core
{
    public static class VersionInfo
    {
        /// <summary>
        /// Native licence resources older than this are reported at start-up. Compared with
        /// LicenseManager2.ResourcesVersion.
        /// </summary>
        public static readonly Version OldestCompatibleNativeResourceVersion = new Version(1, 0, 0, 0);
    }
}
