/*
 * Holds, for one container, the positions that were not measured and the positions of used
 * samples, and works out once the positions found in both lists; LayoutBuilder reads these lists
 * to build or check a layout.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImportWizard
{
    internal class ContainerPositions
    {
        private readonly IReadOnlyList<int> _nonMeasuredUPositions;
        private readonly IReadOnlyList<int> _usedSamplesUPositions;
        private readonly IReadOnlyList<int> _nonUsedSamplesUPositions;

        public ContainerPositions(IReadOnlyList<int> nonMeasuredUPositions, IReadOnlyList<int> usedSamplesUPositions)
        {
            _nonMeasuredUPositions = nonMeasuredUPositions;
            _usedSamplesUPositions = usedSamplesUPositions;
            // Intersect keeps the order of the first list and drops duplicates, so not measured
            // {3,5,5} and used {5,7} give {5}.
            _nonUsedSamplesUPositions = nonMeasuredUPositions.Intersect(usedSamplesUPositions).ToArray();
        }

        public IReadOnlyList<int> NonMeasuredUPositions => _nonMeasuredUPositions;
        public IReadOnlyList<int> UsedSamplesUPositions => _usedSamplesUPositions;
        public IReadOnlyList<int> NonUsedSamplesUPositions => _nonUsedSamplesUPositions;

        public bool AllUsedSamplesOverlapNonUsed()
        {
            // Compares the distinct overlap with the raw count: an empty used list gives true,
            // while used {5,5} with non-used {5} gives 1 against 2, so false.
            return UsedSamplesUPositions.Intersect(NonUsedSamplesUPositions).Count() == UsedSamplesUPositions.Count;
        }
    }
}
