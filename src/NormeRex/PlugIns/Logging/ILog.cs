using System;

namespace NormeRex.PlugIns.Logging
{
    /// <summary>
    /// The application log, from Trace (most detailed) to Fatal.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Names the application in the entries written after it; null takes the name of the
        /// application domain.
        /// </summary>
        void SetApplicationName(string applicationName = null);

        void Trace(string message, Exception exception = null);

        void Debug(string message, Exception exception = null);

        void Info(string message, Exception exception = null);

        void Warn(string message, Exception exception = null);

        void Error(string message, Exception exception = null);

        void Fatal(string message, Exception exception = null);
    }
}
