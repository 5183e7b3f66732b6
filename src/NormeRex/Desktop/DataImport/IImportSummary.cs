/*
 * Describes an import by its source file, target, import method and measurements.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.DataImport
{
    public interface IImportSummary
    {
        IFile SourceFile { get; }

        IImportTarget Target { get; }

        ImportMethod Method { get; }

        SupportedMeasurements Measurements { get; }
    }
}
