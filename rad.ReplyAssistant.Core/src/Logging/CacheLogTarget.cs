/*
 * Keeps recent rendered log messages in memory as an NLog target, and static accessors return them
 * joined by newlines. Write drops the oldest entry once the count exceeds the configured maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using NLog.Targets;

namespace rad.ReplyAssistant.Core.Logging
{
    [Target("Cache")]
    public class CacheLogTarget : TargetWithLayout
    {
        private static CacheLogTarget CacheLogTargetInstance;
        private int maxmimumMessagesToCache;
        private readonly List<string> cachedMessages = new List<string>();

        public CacheLogTarget()
        {
            // A second construction throws, so the first instance stays the one that the static
            // accessors read.
            if (CacheLogTargetInstance != null)
            {
                throw new InvalidOperationException("The cache log target is a singleton.");
            }
            CacheLogTargetInstance = this;
        }

        public int MaxmimumMessagesToCache
        {
            get { return maxmimumMessagesToCache; }
            set { maxmimumMessagesToCache = value; }
        }

        public static int GetMaxmimumMessagesToCache()
        {
            return CacheLogTargetInstance == null ? 0 : CacheLogTargetInstance.MaxmimumMessagesToCache;
        }
        public static string GetCachedLogMessages()
        {
            return CacheLogTargetInstance == null ? "" : string.Join(Environment.NewLine, CacheLogTargetInstance.cachedMessages.ToArray());
        }
        protected override void Write(LogEventInfo logEvent)
        {
            string logMessage = this.Layout.Render(logEvent);
            cachedMessages.Add(logMessage);
            // If the maximum is left at 0, each message is added and then removed at once, so
            // nothing is kept.
            if (cachedMessages.Count > MaxmimumMessagesToCache)
            {
                cachedMessages.RemoveAt(0);
            }
        }
    }
}
