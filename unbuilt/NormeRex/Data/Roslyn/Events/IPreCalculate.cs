/*
 * Script event before calculation, giving report inputs and the UI.
 */
namespace NormeRex.Data.Roslyn.Events {
    public interface IPreCalculate : IEventBase {
        IReportIn In { get; }
        IEventScriptingUi Ui { get; }
    }
}
