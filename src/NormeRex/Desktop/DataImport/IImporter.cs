using NormeRex.PlugIns.DataImport;


namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Describes an automatic importer--that is, an importer that will run without the intervention of the host.
    /// </summary>
    public interface IImporter
    {
        /// <summary>
        /// Performs an import.
        /// </summary>
        /// <param name="importSetout">The import to be performed.</param>
        /// <param name="importSource">The import source from which data will be imported.</param>
        /// <returns>The result of the import operation.</returns>
        AutomaticImportResult PerformImport(ImportSetout importSetout, ImportSource importSource);
    }
}
