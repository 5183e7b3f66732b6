/*
 * Base class for script outputs that holds a set of loggers and the last recorded error.
 */
using System;
using NormeRex.Data.Roslyn;

namespace NormeRex.PlugIns.Scripts
{
    public class ScriptErrorReporting : MarshalByRefObject, IScriptErrorReporting
    {
        private string _error;
        private readonly ILoggers _loggers;

        /// <summary>
        /// A null event type is passed straight to Loggers, and ReportOut uses null for report
        /// scripts.
        /// </summary>
        public ScriptErrorReporting(string logsFilePath, EventType? eventType) {
            _loggers = new Loggers(logsFilePath, eventType);
        }

        public string Error
        {
            get => _error;
            protected set => _error = value;
        }

        public ILoggers Log => _loggers;

        /// <summary>
        /// Each call overwrites Error, so only the most recent exception's message and stack trace
        /// are kept.
        /// </summary>
        public void LogError(Exception e) {
            Error = "Exception: " + e.Message + " " + e.StackTrace;
        }
    }
}
