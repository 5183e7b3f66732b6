/*
 * Exposes a single script logger, created when the instance is built from the log file path and
 * event type.
 */
namespace NormeRex.Data.Roslyn
{
    using System;

    public class Loggers : MarshalByRefObject, ILoggers
    {
        readonly IScriptLogger _script;

        public Loggers(string logsFilePath, EventType? eventType)
        {
            _script = new ScriptLogger(logsFilePath, eventType);
        }

        public IScriptLogger Script => _script;
    }
}
