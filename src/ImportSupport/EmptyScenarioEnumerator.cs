using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;

namespace ImportSupport
{
    /// <summary>
    /// An enumerator of import scenarios that returns no scenarios.
    /// </summary>
    internal class EmptyScenarioEnumerator : IImportScenarioEnumerator
    {
        #region IImportScenarioEnumerator Members

        /// <summary>
        /// Null matches CompositeScenarioEnumerator.Current when it has no current enumerator.
        /// </summary>
        public ImportScenario Current => null;

        public bool MoveNext(ref IImportResult result)
        {
            // Always false, so this can sit inside a composite and be skipped over.
            return false;
        }

        public void Reset()
        {
        }

        #endregion
    }
}
