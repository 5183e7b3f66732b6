using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;

namespace CurveFits.Fits
{
	/// <summary>
	/// Fit estimates
	/// </summary>
	internal class Estimates
	{
		/// <summary>
		/// Create an estimate for X using a linear regression fit.
		/// </summary>
		/// <param name="data">Curve fit data</param>
		/// <param name="y">Y value for which to calculate X</param>
		/// <returns>Estimate for X</returns>
		public static double XUsingLinearRegression(CurveFitData data, double y)
		{
			var linear = new LinearRegression(data);
			// No log transform on either axis, so the estimate is in the data's own units.
			linear.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
			var x = linear.CalculateX(y);
			// Falls back to 0 when the regression fails, so a failure looks the same as a real
			// estimate of 0.
			var xEst = 0d;
			// Get X estimate from regression, but just use zero if it fails
			if (x.Success)
			{
				xEst = x.Result;
			}
			return xEst;
		}

		///<summary>
		/// Create an estimate for X using the mid-X point of the data.
		///</summary>
		///<param name="data">Curve fit data</param>
		///<returns>Estimate for X</returns>
		public static double XUsingMidXPoint(CurveFitData data)
		{
			// Plain mean of all X values, including replicates. For example, X of 1, 1, 4 gives 2.
			return data.X.Average();
		}
	}
}
