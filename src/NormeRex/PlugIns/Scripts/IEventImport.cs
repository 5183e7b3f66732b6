using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the data required for an Event Import
    /// </summary>
    public interface IEventImport
    {
        /// <summary>
        /// The current file path
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// The current <see ref="NormeRex.PlugIns.ImportMethod.IImportFile" />
        /// </summary>
        IImportFile File { get; }

        /// <summary>
        /// The list of file paths.
        /// </summary>
        string[] FilePaths { get; }

        /// <summary>
        /// The list of <see cref="NormeRex.PlugIns.ImportMethod.IImportFile">NormeRex.PlugIns.ImportMethod.IImportFile</see>
        /// </summary>
        IImportFile[] Files { get; }

        /// <summary>
        /// Sets the import result.
        /// </summary>
        EventImportResult ImportResult { get; set; }

        /// <summary>
        /// Gets the layout details.
        /// </summary>
        NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails { get; }

        /// <summary>
        /// Gets the measurements to measure.
        /// </summary>
        SupportedMeasurements Measurements { get; }

        /// <summary>
        /// Parses a delimited pad data string to a <see cref="NormeRex.Data.Pmc.Containers{double}">Containers</see>.
        /// </summary>
        /// <param name="data">The pad data to parse.</param>
        /// <returns>A <see cref="Containers{double}">Containers</see> representing the pad data.</returns>
        Containers<double> ParsePadData( string data );
    }
}
