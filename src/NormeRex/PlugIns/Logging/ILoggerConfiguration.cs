namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// The stored configuration of the log and the log files it writes.
    /// </summary>
    public interface ILoggerConfiguration
    {
        /// <summary>
        /// Applies the stored configuration to the log.
        /// </summary>
        void Load();

        void Configure(LoggerOptions options);

        LoggerOptions GetCurrent();

        void DeleteLogs();

        /// <summary>
        /// Zips the log files and returns the path of the archive, or null when it failed.
        /// </summary>
        string ZipLogs();
    }
}
