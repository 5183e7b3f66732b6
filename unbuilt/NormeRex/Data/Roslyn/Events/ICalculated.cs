/*
 * Script event after calculation, giving report inputs and the UI.
 */
namespace NormeRex.Data.Roslyn.Events {
    public interface ICalculated : IEventBase {
        IReportIn In { get; }
        IEventScriptingUi Ui { get; }
    }
}
