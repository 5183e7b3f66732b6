using System;
using NormeRex.Data.Import;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Describes an import target that has an index and can have its type selected.
    /// </summary>
    public interface ISelectableImportTarget : IImportTarget
    {
        /// <summary>
        /// The local index of the target within a worksheet.
        /// </summary>
        Int32 Index { get; }

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        String ElementName { get; }

        /// <summary>
        /// Get the base target from which this instance was instantiated.
        /// </summary>
        IImportTarget BaseTarget { get; }
    }
}
