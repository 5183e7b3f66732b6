namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// A level to log.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Only log errors.
        /// </summary>
        Error = 1,

        /// <summary>
        /// Only log summary and errors.
        /// </summary>
        Summary = 2,

        /// <summary>
        /// Log everything including diagnostic messages.
        /// </summary>
        Detailed = 3
    }

    /// <summary>
    /// The minimum level to show.
    /// </summary>
    public enum MinimumLogLevel
    {
        /// <summary>
        /// Show no logging.
        /// </summary>
        None = 0,

        /// <summary>
        /// Show errors only.
        /// </summary>
        Error = 1,

        /// <summary>
        /// Show summary and errors.
        /// </summary>
        Summary = 2,

        /// <summary>
        /// Show all logging including diagnostics.
        /// </summary>
        Detailed = 3
    }

    /// <summary>
    /// Interface that represents the operations for the generic levels of a Logger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes a message which logs to the appropriate log level.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <param name="level">The level to log the message.</param>
        void Write( string message, LogLevel level );

        /// <summary>
        /// Sets the minimum level a message must be for it to get logged.
        /// </summary>
        /// <param name="level">The minimum <see cref="MinimumLogLevel"></see> </param>
        void SetMinimumLevel( MinimumLogLevel level );
    }
}
