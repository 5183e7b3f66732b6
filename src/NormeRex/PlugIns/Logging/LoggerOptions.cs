namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// The options of the log that a user can change.
    /// </summary>
    public class LoggerOptions
    {
        public LoggerOptions(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; }
    }
}
