/*
 * A RangeSampler that gives every block exactly one replicate.
 */
namespace Core
{
    internal sealed class UnitStepInterval : RangeSampler
    {
        protected override int GetReplicatesCount(ISampleBlock block) => 1;
    }
}
