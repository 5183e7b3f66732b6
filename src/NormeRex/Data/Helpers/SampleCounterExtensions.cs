using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// Contains a collection of extension methods meant to wrap around <see cref="Container.GetSampleCount"/>,
    /// so the following complicated but not always right assays are supported:
    /// - Plate-of-plates assays, where the count must not be dependant on a single container.
    /// - Nested assays, where parts of the assay have different layouts.
    /// </summary>
    public static class SampleCounterExtensions
    {
        /// <summary>
        /// Count the number of samples of a type in a given <see cref="ISampleSpecs"/>.
        /// Congruent with the "Sample Count" grid column.
        /// </summary>
        /// <param name="layout">An entire layout, possibly of several containers.</param>
        /// <param name="specs">Specs of a specific sample type or group.</param>
        /// <param name="numContainers">How many containers in the layout are relevant.</param>
        public static int CountTotal(this Layout.LayoutDetails.Layout layout, ISampleSpecs specs, int numContainers)
        {
            // A null layout counts as zero, but specs itself is never checked and must not be
            // null.
            if (layout == null) return 0;

            // With max-replicates meaning, the specs' types must agree on a replicate count, or
            // the result is 0.
            if (specs.CountMeaning == LayoutRowCountMeaning.LayoutMaxReplicates)
            {
                return GetCommonReplicateCount(layout, specs, numContainers);
            }
            else
            {
                // Otherwise each type is counted on its own and the results are added, so
                // calibrators still follow their first-container rule.
                return specs.GetSampleTypes().Select(id => CountTotal(layout, id, numContainers)).Sum();
            }
        }

        /// <summary>
        /// Count the number of samples of a type in a given row / group settings (id + count meaning).
        /// Congruent with the "Sample Count" grid column.
        /// </summary>
        /// <param name="layout">An entire layout, possibly of several containers.</param>
        /// <param name="typeId">The sample type.</param>
        /// <param name="numContainers">How many containers in the layout are relevant.</param>
        /// <param name="countMeaning">Meaning of row count.</param>
        public static int CountTotal(this Layout.LayoutDetails.Layout layout, int typeId, int numContainers, LayoutRowCountMeaning countMeaning = LayoutRowCountMeaning.LayoutGroups)
        {
            // Only used by the last two branches, but it is lazy, so building it here costs
            // nothing when the replicate branch returns.
            IEnumerable<int> counts = RawCounts(typeId, layout, numContainers);

            if (countMeaning == LayoutRowCountMeaning.LayoutMaxReplicates)
            {
                return GetCommonReplicateCount(layout, numContainers, typeId);
            }
            else if (IsCalibratorOrNormalizer(typeId, layout))
            {
                // A calibrator or normalizer counts only once, on the first container that has
                // any; e.g. per-container counts 0, 4, 4 give 4, not 8. No container with any
                // gives 0.
                return counts.FirstOrDefault(c => c > 0);
            }
            else
            {
                return counts.Sum();
            }
        }


        /// <summary>
        /// Count the number of samples of a specific sample addition point in a given <see cref="ISampleSpecs"/>.
        /// Congruent with the "Sample Count" grid column.
        /// </summary>
        /// <param name="layout">An entire layout, possibly of several containers.</param>
        /// <param name="specs">Specs of a specific sample type or group.</param>
        /// <param name="zContainerIndex">Index of a relevant container.</param>
        public static int Count(this Layout.LayoutDetails.Layout layout, ISampleSpecs specs, int zContainerIndex)
        {
            if (layout == null) return 0;

            if (specs.CountMeaning == LayoutRowCountMeaning.LayoutMaxReplicates)
            {
                // The index is zero-based, while the replicate count takes a number of containers,
                // so index 2 looks at the first three.
                return GetCommonReplicateCount(layout, specs, zContainerIndex + 1);
            }
            else
            {
                return specs.GetSampleTypes().Select(id => layout.Count(id, zContainerIndex)).Sum();
            }
        }

        /// <summary>
        /// Count the number of samples of a specific sample addition point.
        /// </summary>
        /// <param name="layout">An entire layout, possibly of several containers.</param>
        /// <param name="typeId">The sample type.</param>
        /// <param name="zContainerIndex">Index of a relevant container.</param>
        /// /// <param name="countMeaning">Meaning of row count.</param>
        public static int Count(this Layout.LayoutDetails.Layout layout, int typeId, int zContainerIndex, LayoutRowCountMeaning countMeaning = LayoutRowCountMeaning.LayoutGroups)
        {
            if (countMeaning == LayoutRowCountMeaning.LayoutMaxReplicates)
            {
                return GetCommonReplicateCount(layout, zContainerIndex + 1, typeId);
            }
            else if (IsCalibratorOrNormalizer(typeId, layout))
            {
                // The position of the first container with samples among 0..zContainerIndex is
                // compared with zContainerIndex, so every later container reports 0.
                return CountInFirstUsedContainer(typeId, layout, zContainerIndex);
            }
            else
            {
                return layout.GetCorrespondingContainer(zContainerIndex).GetSampleCount(typeId);
            }
        }

        private static int CountInFirstUsedContainer(int typeId, Layout.LayoutDetails.Layout layout, int zContainerIndex)
        {
            // Positions come from Select before filtering, so index is the container index, not
            // the rank among non-zero counts.
            var firstUsed = RawCounts(typeId, layout, zContainerIndex + 1).Select((count, index) => new { count, index }).ToArray().FirstOrDefault(p => p.count > 0);
            if (firstUsed == null || firstUsed.index != zContainerIndex)
            {
                return 0;
            }
            return firstUsed.count;
        }

        public static IEnumerable<int> GetSampleTypes(this ISampleSpecs specs)
        {
            // A non-empty TypeIds list wins over the single TypeId; a null or empty list falls
            // back to TypeId.
            return specs.TypeIds?.Any() == true ? specs.TypeIds : new[] { specs.TypeId };
        }

        private static int GetCommonReplicateCount(Layout.LayoutDetails.Layout layout, ISampleSpecs specs, int numContainers)
        {
            // A common count exists only when every type reports the same value; any disagreement
            // yields 0.
            return specs.GetSampleTypes().Select(i => GetCommonReplicateCount(layout, numContainers, i)).AllEqualOrDefault(defaultValue: 0);
        }

        private static int GetCommonReplicateCount(Layout.LayoutDetails.Layout layout, int numContainers, int i)
        {
            // Negative results from the layout are clamped to 0, so callers never see a negative
            // count.
            return Math.Max(layout.GetCommonReplicateCount(numContainers, i), 0);
        }

        private static IEnumerable<int> RawCounts(int typeId, Layout.LayoutDetails.Layout layout, int numContainers)
        {
            return layout.EnumerateContainers(numContainers).Select(c => c.GetSampleCount(typeId));
        }

        private static bool IsCalibratorOrNormalizer(int typeId, Layout.LayoutDetails.Layout layout)
        {
            return layout.GetSampleType(typeId)?.IsCalibratorOrNormalizer() == true;
        }
    }
}
