/*
 * Defines a delegate that checks an import file's content within an import context.
 */
using NormeRex.PlugIns.ImportMethod;
using NormeRex.Data.Import;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods;

namespace NormeRex.ImportMethods
{
    public delegate ContentValidationResult ContentValidator(IImportFile file,IImportContext context);
}
