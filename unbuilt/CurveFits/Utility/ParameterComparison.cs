using System;

namespace CurveFits.Utility
{
    /// <summary>
    /// Idea is to get to the bottom of why, when being fitted to Sigmoidal 4P curve only,
    /// the x value of 0.2 for x value of 0.6  gives a slightly different
    /// answer when using NonlinearCurveFitter compared to when using NonlinearRegressionModel
    /// </summary>
    internal static class ParameterComparison
    {
        /// <summary>
        /// Throws unless the two values agree under ResultComparison.CompareValues.
        /// </summary>
        public static void CompareModelAndFitParameter(double modelFitParameter, double fitterFitParameter)
        {
            if (!ResultComparison.CompareValues(modelFitParameter,fitterFitParameter))
            {
                throw new InvalidProgramException ("Fitter and model give different BestFitParameters.");
            }
        }
    }

    internal static class ResultComparison
    {

        /// <summary>
        /// The values match if the absolute difference is within 1e-6, or failing that, the ratio
        /// is within 1e-5. The second test covers large magnitudes: 1000000 and 1000005 differ by 5
        /// but agree by ratio.
        /// </summary>
        public static bool CompareValues(double d1, double d2)
        {
            if (NumericComparison.IsDifferenceInRange(d1, d2, 1e-06)) return true;
            return NumericComparison.IsRatioInRange(d1, d2, 1e-05);
        }

    }

}
