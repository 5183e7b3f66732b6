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
    }
}
