/*
 * Script logger that also takes a log template.
 */
namespace NormeRex.Data.Roslyn {
    public interface IScriptLogger : ILogger {
        void SetLogTemplate(string template);
    }
}
