/*
 * Declares a single call that runs one referenced import method on a source within an import
 * context.
 */
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    public interface IImportMethodExecutor
    {
        IImportResult Execute(
            ImportSource source,
            IImportMethodRef method,
            IImportContext context);
    }
}
