/*
 * A RangeSampler2 that gives every block exactly one replicate.
 */
namespace Core
{
    internal sealed class UnitStepSampler : RangeSampler2
    {
        protected override int GetReplicatesCount(ISampleBlock block) => 1;
    }
}
