using NormeRex.CurveFits;

namespace CurveFitSupport
{
    /// <summary>
    /// The weights of fits that take none of their own (splines, bisection fits, helper regressions): no weighting.
    /// </summary>
    internal static class WeightsStatics
    {
        public static Weights WeightsSlot => new Weights();
    }
}
