/*
 * Throws CurveFitException when a fitter's and a model's best-fit value fail
 * ParameterComparison.ParametersMatch, and returns silently otherwise.
 */
using NormeRex.CurveFits.Fits;

namespace CurveFitSupport
{
    internal static class FitVerifier
    {
        public static void EnsureBestFitMatch(double fitterValue, double modelValue)
        {
            if (!ParameterComparison.ParametersMatch(fitterValue, modelValue))
            {
                throw new CurveFitException("Fitter and model give different BestFitParameters.");
            }
        }
    }
}
