/*
 * Gives a range its span as a Distance, measured from Start to End.
 */
using ModelRange = NormeRex.Layout.Sampling.Models.Range<Core.IGridPosition>;

namespace Core
{
    internal static class RangeExtensions
    {
        internal static NormeRex.Layout.Sampling.Models.Distance RangeDistance(this ModelRange range) =>
            range.Start.DistanceTo(range.End);
    }
}
