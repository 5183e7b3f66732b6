/*
 * An immutable block that stores the range, layout size and replicate count given to its
 * constructor.
 */
using NormeRex.Layout.Sampling.Models;

namespace Core
{
    internal class SampleBlock : ISampleBlock
    {
        public SampleBlock(
            Range<IGridPosition> range, 
            GridSize layoutSize, 
            int replicatesCount = 1)
        {
            Range = range;
            LayoutSize = layoutSize;
            // ReplicatesCount defaults to 1 when omitted, and any value passed is stored as given.
            ReplicatesCount = replicatesCount;
        }

        public Range<IGridPosition> Range { get; }
        public GridSize LayoutSize { get; }

        public int ReplicatesCount { get; }
    }
}
