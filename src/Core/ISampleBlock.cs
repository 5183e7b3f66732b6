/*
 * Declares delegate shapes that produce position sequences, plus the block contract that bundles a
 * range, its layout size and a replicate count.
 */
using System.Collections.Generic;
using NormeRex.Layout.Sampling.Models;

namespace Core
{
    internal delegate IEnumerable<IGridPosition> RangeGenerator(Range<IGridPosition> range, 
        int repeat);

    internal delegate IEnumerable<IGridPosition> LayoutGenerator(GridSize layoutSize, 
        Range<IGridPosition> range);

    internal interface ISampleBlock
    {
        Range<IGridPosition> Range { get; }

        GridSize LayoutSize { get; }

        int ReplicatesCount { get; }
    }
}
