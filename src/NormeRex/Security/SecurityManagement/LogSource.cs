using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.SecurityManagement
{
    /// <summary>
    /// The area of the security manager an entry is written for (the activity monitoring's timers
    /// and windows, the staged user changes); the log shows it before the message.
    /// </summary>
    public enum LogSource
    {
        Channel,
        Version,
    }

    /// <summary>
    /// Writes an entry of the application log marked with its source.
    /// </summary>
    public static class LogSourceExtensions
    {
        public static void Trace(this ILog log, string message, LogSource source)
        {
            log.Trace($"[{source}] {message}");
        }

        public static void Debug(this ILog log, string message, LogSource source)
        {
            log.Debug($"[{source}] {message}");
        }
    }
}
