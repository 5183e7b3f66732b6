/*
 * Script event before rendering, which also exposes the report.
 */
namespace NormeRex.Data.Roslyn.Events {
    public interface IPreRender : IEventBase {
        IReportIn In { get; }
        IReport Report { get; }
        IEventScriptingUi Ui { get; }
    }
}
