/*
 * Throws InvalidProgramException when a model's and a fitter's parameter value are not
 * approximately equal, treating disagreement as an internal fault.
 */
using System;

namespace CurveFitSupport
{
	internal static class FitParameterValidator
	{
		public static void ValidateBestFitParameters(double modelValue, double fitterValue)
		{
			if (!FloatingPointComparison.AreApproximatelyEqual(modelValue, fitterValue))
				throw new InvalidProgramException("Fitter and model give different BestFitParameters.");
		}
	}
}
