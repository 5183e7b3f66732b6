using System.Collections.Generic;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Describes an enumerator for setouts.
    /// </summary>
    public interface ISetoutsCollection
    {
        /// <summary>
        /// Enumerates the import setouts held by this collection.
        /// </summary>
        IEnumerable<ImportSetout> Enumerate();
    }
}
