/*
 * Static helpers that pick an x value from curve-fit data. One inverts a straight-line fit made
 * with WeightsStatics.WeightsSlot weights and no log transform, one averages all x values, and one
 * takes the x of the point whose y is nearest the target.
 */
using System;
using System.Linq;

using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;

namespace CurveFitSupport
{
	internal static class CurveFitUtilities
	{
		public static double EstimateXFromLinearFit(CurveFitData data, double target)
		{
			var linearRegression = new LinearRegression(data, WeightsStatics.WeightsSlot);
			linearRegression.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
			var predictResult = linearRegression.CalculateX(target);
			// A failed inversion returns 0 instead of an error, so callers cannot tell it apart
			// from a genuine x of 0.
			var x = 0d;
			if (predictResult.Success)
				x = predictResult.Result;
			return x;
		}

		public static double AverageX(CurveFitData data)
		{
			// Enumerable.Average throws InvalidOperationException when there are no points.
			return data.X.Average();
		}

		public static double FindNearestX(CurveFitData data, double target)
		{
			var distances = data.Y.Select(
				(y, index) => new ItemDistance<int, double>(index, Math.Abs(y - target)));
			var nearest = SequenceExtensions.MinBy(distances, item => item.Distance);
			return data[nearest.Element].X;
		}
	}
}
