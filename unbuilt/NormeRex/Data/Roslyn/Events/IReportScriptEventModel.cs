/*
 * Report script model: output, inputs and a plain scripting UI.
 */
using NormeRex.Data.Interfaces;

namespace NormeRex.Data.Roslyn.Events {
    public interface IReportScriptEventModel {
        ReportOut Out { get; }
        IReportIn In { get; }
        IScriptingUi Ui { get; }
    }
}
