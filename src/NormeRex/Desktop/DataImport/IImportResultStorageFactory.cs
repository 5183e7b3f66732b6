/*
 * Picks the result storage to use for a given import target.
 */
namespace NormeRex.Desktop.DataImport
{
    public interface IImportResultStorageFactory
    {
        IImportResultStorage Get(IImportTarget target);
    }
}
