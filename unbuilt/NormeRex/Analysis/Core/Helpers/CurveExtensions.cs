/*
 * Converts a curve's calibration data into curve fit data points, either one per replicate point
 * or one per average point.
 */
using NormeRex.CurveFits.Data;
using NormeRex.Data.Xml;
using System.Collections.Generic;
using System.Linq;
using CurveFitDataPoint = NormeRex.CurveFits.Data.CurveFitData.CurveFitDataPoint;

namespace NormeRex.Analysis.Core.Helpers
{
    internal static class CurveExtensions
	{
		public static IReadOnlyList<CurveFitDataPoint> GetReplicates(this Curve curve)
		{
			return EnumerateReplicates(curve)?.ToArray();
		}

		public static IReadOnlyList<CurveFitDataPoint> GetAverage(this Curve curve)
		{
			// Returns null when the curve has no average points, so callers can fall back to the
			// replicates.
			return EnumerateAverage(curve)?.ToArray();
		}

		private static IEnumerable<CurveFitDataPoint> EnumerateReplicates(Curve curve)
		{
			return curve.CalibrationData.Points.Select(x => new CurveFitDataPoint(x.X, x.Y));
		}

		private static IEnumerable<CurveFitDataPoint> EnumerateAverage(Curve curve)
		{
			var points = curve.CalibrationData.AveragePoints;
			if (points == null)
			{
				return null;
			}

			// Averages whose Y is NaN or infinite are dropped, so the result can be empty even
			// when AveragePoints is not.
			return points.Where(p => !double.IsNaN(p.Y) && !double.IsInfinity(p.Y)).Select(x => new CurveFitDataPoint(x.X, x.Y));
		}
	}

}
