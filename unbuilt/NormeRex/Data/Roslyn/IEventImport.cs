/*
 * Gives an import script the chosen file or files, layout and measurements, and a settable result;
 * ParsePadData turns text into double containers.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;

namespace NormeRex.Data.Roslyn {
    public interface IEventImport {
        string FilePath { get; }
        string[] FilePaths { get; }
        EventImportResult ImportResult { get; set; }
        Layout.LayoutDetails.Layout LayoutDetails { get; }
        SupportedMeasurements Measurements { get; }
        Containers<double> ParsePadData(string data);
    }
}
