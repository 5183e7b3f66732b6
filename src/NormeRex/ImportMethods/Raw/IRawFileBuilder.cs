/*
 * Turns an import file and its context into a raw data file.
 */
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Raw
{
    public interface IRawFileBuilder
    {
        RawDataFileBase Build(IImportFile file, IImportContext context);
    }
}
