/*
 * Lists the distinct (sample type, group) pairs found in one Z container of a layout, keeping only
 * the sample types resolved from a type string, and returns each pair as a sample reference. The
 * constructor resolves the type ids once. Enumerate then walks positions 0 to NumPositions - 1 and
 * buckets their indexes by type id and then by group. It yields the types in the order of the
 * resolved ids, and each type's groups in ascending order. The enumeration is deferred, so each
 * pass re-reads the container.
 */
namespace NormeRex.Analysis.SampleTable
{
    #region Using Directives

    using Data.Layout;
    using static Data.Layout.LayoutDetails;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    /// <summary>
    ///   A helper class that enumerates sample references.
    /// </summary>
    public class SampleTableRowEnumerator
    {
        #region ctor.

        /// <summary>
        ///   Creates a new enumerator for the samples of a given Z container.
        /// </summary>
        /// <param name="layout"> The current layout. </param>
        public SampleTableRowEnumerator(NormeRex.Data.Layout.LayoutDetails.Layout layout, int zContainerIndex,
                                        string includedTypes)
        {
            // A null layout throws here, before the type string is resolved.
            Layout = layout ?? throw new ArgumentNullException(nameof(layout));
            ZContainerIndex = zContainerIndex;
            // The order of this array sets the order in which types are yielded; a type id that
            // appears twice is yielded twice.
            IncludedTypeIds = layout
                .ResolveSampleTypes(includedTypes).ToArray();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The current layout.
        /// </summary>
        private NormeRex.Data.Layout.LayoutDetails.Layout Layout { get; }
        private int ZContainerIndex { get; }
        private int[] IncludedTypeIds { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lazy: nothing is read from the layout until the result is iterated, and each SampleInfo
        /// is converted as it is produced.
        /// </summary>
        public IEnumerable<ISampleReference> Enumerate() 
            => EnumerateSampleInfos().Select(s => SampleReference.FromSample(s));

        #endregion

        #region Non-Public Methods

        private IEnumerable<SampleInfo> EnumerateSampleInfos()
        {
            var groupedLayout = Layout
                .GetCorrespondingContainer(ZContainerIndex);
            var result = new PositionsByType();
            // The bound comes from the layout, not from the container, so the container's
            // Positions must hold at least NumPositions entries.
            for (var i = 0; i < Layout.NumPositions; i++)
            {
                var sample = groupedLayout.Positions[i];
                // Linear scan of the resolved ids for each position; positions of other types are
                // not bucketed.
                if (!IncludedTypeIds.Contains(sample.TypeId)) continue;
                if (!result.ContainsKey(sample.TypeId))
                    result[sample.TypeId] = new PositionsByGroup();
                var subdictionary = result[sample.TypeId];
                if (!subdictionary.ContainsKey(sample.Group))
                    subdictionary[sample.Group] = new PositionIndexes();
                subdictionary[sample.Group].Add(i);
            }
            // Example: ids [3, 1], with type 1 positions in groups 2 and 1 and a type 3 position
            // in group 5, yields (3,5), (1,1), (1,2); ids with no positions are skipped.
            foreach (var typeId in IncludedTypeIds)
            {
                if (!result.TryGetValue(typeId, out var grouping))
                    continue;
                foreach (var group in
                    grouping.OrderBy(pair
                        => pair.Key))
                    yield return new SampleInfo(typeId, group.Key);
            }
        }

        /// <summary>
        /// Type id maps to group, and group maps to a list of position indexes.
        /// </summary>
        private class PositionsByType : Dictionary<int, PositionsByGroup>
        {
        }

        private class PositionsByGroup : Dictionary<int, PositionIndexes>
        {
        }

        private class PositionIndexes : List<int>
        {
        }

        #endregion
    }
}
