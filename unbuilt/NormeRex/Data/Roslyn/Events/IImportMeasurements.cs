/*
 * Measurement import script event, adding import file and result access.
 */
namespace NormeRex.Data.Roslyn.Events {
    public interface IImportMeasurements : IEventBase {
        IReportIn In { get; }
        IEventImport Import { get; }
        IEventScriptingUi Ui { get; }
    }
}
