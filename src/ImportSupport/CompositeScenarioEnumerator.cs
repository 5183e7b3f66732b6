/*
 * Chains several scenario enumerators into one sequence and walks them in array order. Only an
 * index into the supplied array is kept. MoveNext advances the inner enumerator at that index, and
 * Reset rewinds both the index and every inner enumerator.
 */
using System;
using System.Linq;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;

namespace ImportSupport
{
    /// <summary>
    /// An enumerator of import scenarios that combines other enumerators.
    /// </summary>
    internal class CompositeScenarioEnumerator : IImportScenarioEnumerator
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeScenarioEnumerator"/> class.
        /// </summary>
        public CompositeScenarioEnumerator(params IImportScenarioEnumerator[] enumerators)
        {
            if (enumerators == null) throw new ArgumentNullException(nameof(enumerators));

            Enumerators = enumerators;
        }

        #endregion

        #region Properties

        private IImportScenarioEnumerator[] Enumerators { get; }

        private int CurrentEnumeratorIndex { get; set; }

        private IImportScenarioEnumerator CurrentEnumerator => Enumerators.ElementAtOrDefault(CurrentEnumeratorIndex);

        #endregion

        #region IImportScenarioEnumerator Members

        public ImportScenario Current => CurrentEnumerator?.Current;

        public bool MoveNext(ref IImportResult result)
        {
            // Loops past exhausted enumerators. For example, with A holding two scenarios and B
            // one, successive calls yield A1, then A2, then B1 after the index moves to B, and
            // finally false.
            while (!CurrentEnumerator.MoveNext(ref result))
            {
                // The index stops at the last enumerator, so Current keeps reading from it once
                // the sequence ends.
                if (CurrentEnumeratorIndex >= Enumerators.Length - 1) return false;

                CurrentEnumeratorIndex++;
            }

            return true;
        }

        public void Reset()
        {
            CurrentEnumeratorIndex = 0;
            Array.ForEach(Enumerators, enumerator => enumerator.Reset());
        }

        #endregion
    }
}
