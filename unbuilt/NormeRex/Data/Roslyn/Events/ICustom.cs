/*
 * Custom script event, with report inputs, a settable analysis operations object and the UI.
 */
using NormeRex.Data.Interfaces;

namespace NormeRex.Data.Roslyn.Events {
    public interface ICustom : IEventBase {
        IReportIn In { get; }
        ICustomScriptOperations Analysis { get; set; }

        IEventScriptingUi Ui { get; }
    }
}
