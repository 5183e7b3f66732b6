namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// Debug entries that name the class they come from.
    /// </summary>
    public static class LogSourceExtensions
    {
        /// <summary>
        /// Writes the message as a Debug entry, led by the name of its source.
        /// </summary>
        public static void Debug(this ILog log, string message, string source)
        {
            log.Debug($"{source}: {message}", null);
        }

        /// <summary>
        /// Writes the message as an Info entry, led by the name of its source.
        /// </summary>
        public static void Info(this ILog log, string message, string source)
        {
            log.Info($"{source}: {message}", null);
        }

        /// <summary>
        /// Writes the message as a Warn entry, led by the name of its source.
        /// </summary>
        public static void Warn(this ILog log, string message, string source)
        {
            log.Warn($"{source}: {message}", null);
        }

        /// <summary>
        /// Writes the message as an Error entry, led by the name of its source.
        /// </summary>
        public static void Error(this ILog log, string message, string source)
        {
            log.Error($"{source}: {message}", null);
        }
    }
}
