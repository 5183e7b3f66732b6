using System.Collections.Generic;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// A collection of import targets, exposed as a sequence only.
    /// </summary>
    public interface IImportTargetCollection
    {
        /// <summary>
        /// Gets the import targets in this collection.
        /// </summary>
        IEnumerable<IImportTarget> Targets { get; }
    }
}
