using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Registry of import methods, indexed by method and enumerated in priority order.
    /// </summary>
    public interface IImportMethodProvider
    {
        /// <summary>
        /// Gets the method information based on the method.
        /// </summary>
        IImportMethodRef this[NormeRex.Data.Xml.ImportMethod method] { get; }

        /// <summary>
        /// Gets a value indicating whether no methods are registered.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Enumerates the methods that have been registered, in order of priority.
        /// </summary>
        IEnumerable<IImportMethodRef> Enumerate();

        /// <summary>
        /// Creates a new instance of an import method.
        /// </summary>
        NormeRex.PlugIns.ImportMethod.IImportMethod Create(IImportMethodRef methodRef);
    }
}
