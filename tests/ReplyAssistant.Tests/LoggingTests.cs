using System;
using System.Linq;
using NLog;
using NLog.Config;
using rad.ReplyAssistant.Core.ExceptionHandling;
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
            logger.Info("one");
            logger.Warn("two");
            logger.Trace("three");
            logger.Debug("four");
            logger.Error("five", new InvalidOperationException("boom"));

            var lines = CacheLogTarget.GetCachedLogMessages().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Trace|three", "Debug|four", "Error|five" }, lines);

            // The catch blocks' reporting form logs the locals with the exception.
            NLogger.HandleException(new InvalidOperationException("boom"), "six", 7);
            Assert.EndsWith("Error|Exception; locals: [0] six, [1] 7", CacheLogTarget.GetCachedLogMessages());
            NLog.LogManager.Configuration = null;
        }
    }
}
