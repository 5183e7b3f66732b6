using Extreme.Mathematics.Optimization;

namespace CurveFitSupport
{
    /// <summary>
    /// The optimizer of our nonlinear fits is a Levenberg-Marquardt optimizer; this gives its own settings.
    /// </summary>
    internal static class LevenbergMarquardtOptimizerCast
    {
        public static LevenbergMarquardtOptimizer Cast(LeastSquaresOptimizer optimizer)
        {
            return (LevenbergMarquardtOptimizer)optimizer;
        }
    }
}
