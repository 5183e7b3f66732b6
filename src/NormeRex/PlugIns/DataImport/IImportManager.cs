/*
 * Declares the entry point that imports an ImportSource using an ImportConfiguration and a
 * DataType, with optional flags for skipping scripts and suppressing notifications, and returns an
 * IImportResult.
 */
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    public interface IImportManager
    {
        /// <summary>
        /// Imports the specified source.
        /// </summary>
        IImportResult Import(
            ImportSource source, ImportConfiguration configuration,
            DataType dataType, bool skipScript = false,
            bool suppressNotifications = false);
    }
}
