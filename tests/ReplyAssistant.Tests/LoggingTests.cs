using System;
using System.Linq;
using NLog;
using NLog.Config;
using rad.ReplyAssistant.Core.Logging;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void CacheLogTargetKeepsTheLastEntriesFromTraceUpInOrder()
        {
            // CacheLogTarget allows one instance per AppDomain, so this is the only test that makes one.
            var target = new CacheLogTarget { Layout = "${level}|${message}", MaxmimumMessagesToCache = 3 };
            var config = new LoggingConfiguration();
            config.AddTarget("cache", target);
            config.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Trace, target));
            NLog.LogManager.Configuration = config;

            var logger = rad.ReplyAssistant.Core.Logging.LogManager.GetLogger("Test");
            logger.Trace("one");
            logger.Debug("two");
            logger.Info("three");
            logger.Warn("four");
            logger.Error("five", new InvalidOperationException("boom"));

            var lines = CacheLogTarget.GetCachedLogMessages().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Info|three", "Warn|four", "Error|five" }, lines);
            NLog.LogManager.Configuration = null;
        }
    }
}
