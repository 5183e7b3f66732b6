/*
 * Horizontal resolves to a RowSampler and Vertical to a ColumnSampler.
 */
namespace Core
{
    internal class AlternateAlgorithmSelector : AlgorithmSelector
    {
        protected override ISampleGenerator CreatePrimary() => new RowSampler();
        protected override ISampleGenerator CreateSecondary() => new ColumnSampler();
    }
}
