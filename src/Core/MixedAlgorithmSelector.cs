/*
 * Horizontal resolves to a RangeSampler and Vertical to a RangeSampler2.
 */
namespace Core
{
    internal class MixedAlgorithmSelector : AlgorithmSelector
    {
        protected override ISampleGenerator CreatePrimary() => new RangeSampler();
        protected override ISampleGenerator CreateSecondary() => new RangeSampler2();
    }
}
