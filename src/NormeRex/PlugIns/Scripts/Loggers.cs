/*
 * Exposes one script logger, built once from a log file path and an optional event type, through
 * the Script property.
 */
using System;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
  public class Loggers : MarshalByRefObject, ILoggers
  {
    private readonly IScriptLogger scriptLogger;

    public Loggers(string logsFilePath, EventType? eventType)
    {
      scriptLogger = new ScriptLogger(logsFilePath, eventType);
    }

    public IScriptLogger Script { get { return scriptLogger; } }
  }
}
