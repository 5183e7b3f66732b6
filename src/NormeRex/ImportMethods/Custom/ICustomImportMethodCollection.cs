/*
 * Finds custom import methods by key, lists them and creates an instance from a reference.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom
{
    public interface ICustomImportMethodCollection
    {
        IEnumerable<ICustomImportMethodRef> Find(string key);

        IEnumerable<ICustomImportMethodRef> Enumerate();

        NormeRex.PlugIns.ImportMethod.IImportMethodCustom Create(ICustomImportMethodRef reference);
    }
}
