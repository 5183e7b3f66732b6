/*
 * Groups script loggers; it has only Script.
 */
namespace NormeRex.Data.Roslyn {
    public interface ILoggers {
        IScriptLogger Script { get; }
    }
}
