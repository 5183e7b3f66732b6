/*
 * Horizontal resolves to a UnitStepSampler and Vertical to a UnitStepInterval.
 */
namespace Core
{
    internal class DefaultAlgorithmSelector : AlgorithmSelector
    {
        protected override ISampleGenerator CreatePrimary() => new UnitStepSampler();
        protected override ISampleGenerator CreateSecondary() => new UnitStepInterval();
    }
}
