using System;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// An interface that represents common script error functionality.
    /// </summary>
    public interface IScriptErrorReporting
    {
        /// <summary>
        /// Log an error to the logger as well as to the writeable error log.
        /// </summary>
        void LogError(Exception e);

        /// <summary>
        /// Gets the Logger.
        /// </summary>
        ILoggers Log { get; }

        /// <summary>
        /// Gets the error string.
        /// </summary>
        string Error { get; }
    }
}
