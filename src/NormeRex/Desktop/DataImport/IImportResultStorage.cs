/*
 * Saves an import result under a storage name, optionally with certification metadata.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.Desktop.DataImport
{
    public interface IImportResultStorage
    {
        string Name { get; }

        void Save(IImportResult importResult, MetaDataData[] certificationMetaData = null);
    }
}
