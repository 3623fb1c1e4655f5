/*
 * Keeps one static logger for the site and writes messages to it at a chosen level. Until a logger
 * is set, messages are discarded.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GuardianWebCore.Utils
{
    public static class LogUtil
    {
        /// <summary>The site's log, set at start.</summary>
        public static ILogger Logger { get; set; } = NullLogger.Instance;

        public static void Write2Log(string message, LogLevel level)
        {
            // The message goes in as the argument of a fixed template, so braces inside it are not
            // read as placeholders.
            Logger.Log(level, "{Message}", message);
        }
    }
}
