namespace NormeRex.Data.Roslyn
{
    using System;

    /// <summary>
    /// Keeps the last error a script reported and gives the script its loggers.
    /// </summary>
    public class ScriptErrorReporting : MarshalByRefObject, IScriptErrorReporting
    {
        private readonly ILoggers _loggers;

        public ScriptErrorReporting(string logsFilePath, EventType? eventType)
        {
            _loggers = new Loggers(logsFilePath, eventType);
        }

        public string Error { get; protected set; }

        public ILoggers Log => _loggers;

        /// <summary>
        /// Overwrites any earlier error, so only the last exception is kept.
        /// </summary>
        public void LogError(Exception e)
        {
            Error = "Exception: " + e.Message + " " + e.StackTrace;
        }
    }
}
