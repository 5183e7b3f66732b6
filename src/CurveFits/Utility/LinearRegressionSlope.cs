using System;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;

namespace CurveFits.Utility
{
	public static class LinearRegressionSlope
	{
		/// <summary>
		/// Calculates the slope of a linear regression fitted to the data.
		/// </summary>
		public static double CalculateSlope(CurveFitData data)
		{
			// Both axes are fitted untransformed with LogType.None, so m is the slope in raw data
			// units.
			var fit = new LinearRegression(data);
			var result = fit.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
			if (!result.Success)
			{
				// A failed fit throws instead of returning NaN, so callers never get a slope from
				// an unsuccessful fit.
				throw new InvalidProgramException("Cannot fit linear regression");
			}
			var param = fit.FitParameters;
			var m = param.ByParameter("m");
			return m.Value;
		}		


	}
}
