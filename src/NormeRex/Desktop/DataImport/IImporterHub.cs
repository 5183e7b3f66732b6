using NormeRex.PlugIns.DataImport;


namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Provides an interface to a host for an import plug-in.
    /// </summary>
    public interface IImporterHub
    {
        /// <summary>
        /// Performs the importer's automatic import process.
        /// </summary>
        /// <returns>Summary of the import job.</returns>
        ImportSummary Import();
    }
}
