using NormeRex.Data.Import;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Steps through the method and settings combinations to try for one import.
    /// </summary>
    public interface IImportScenarioEnumerator
    {
        /// <summary>
        /// Gets the current scenario.
        /// </summary>
        ImportScenario Current { get; }

        /// <summary>
        /// Moves the next scenario in the enumerator.
        /// </summary>
        /// <returns>
        /// <c>true</c> if there is another scenario; otherwise, <c>false</c>.
        /// </returns>
        bool MoveNext(ref IImportResult result);

        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        void Reset();
    }
}
