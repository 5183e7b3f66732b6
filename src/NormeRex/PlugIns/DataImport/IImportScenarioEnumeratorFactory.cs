/*
 * Declares a factory that builds an IImportScenarioEnumerator from a configuration and data type,
 * with optional flags for script import and dialogs.
 */
using NormeRex.Data;
using NormeRex.Data.Import;

namespace NormeRex.PlugIns.DataImport
{
    public interface IImportScenarioEnumeratorFactory
    {
        IImportScenarioEnumerator Create(
            ImportConfiguration configuration,
            DataType dataType,
            bool skipScriptImport = false,
            bool suppressDialogs = false);
    }
}
