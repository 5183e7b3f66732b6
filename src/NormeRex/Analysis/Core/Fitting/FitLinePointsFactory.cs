/*
 * Produces the x, y points that trace a fitted curve between two x limits; when no limits are
 * given, they come from the fit's transformed data. Point-to-point fits reuse their averaged data
 * points and add predicted end points where the limits reach past them. Other fits are sampled on
 * an evenly spaced grid, linear or logarithmic to match the x axis. The grid is merged with
 * predictions at each calibration x in range, then sorted and stripped of near-duplicate x values.
 * Points where prediction fails are dropped, but a failure before the first success triggers a
 * bisection toward where the curve starts to be defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Fits.Compiled;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.Fitting
{
	internal class FitLinePointsFactory
	{
		private ChartAxisType XAxisType { get; }

		private bool IsXAxisLog => IsLog(XAxisType);

		private ChartAxisType YAxisType { get; }

		private bool IsYAxisLog => IsLog(YAxisType);

		public FitLinePointsFactory(ChartAxisType xAxisType, ChartAxisType yAxisType)
		{
			XAxisType = xAxisType;
			YAxisType = yAxisType;
		}

		public Point[] Create(CurveFitBase fit)
		{
			// On a log x axis the lower limit is the smallest positive x, since log spacing cannot
			// start at zero or below. Min throws if no value qualifies, and Max throws on empty
			// data.
			double min = GetMin(fit.DataTransformed.X, IsXAxisLog);
			double max = fit.DataTransformed.X.Max();
			return Create(fit, min, max);
		}

		private double GetMin(IEnumerable<double> values, bool isLog)
			=> isLog
				? values.Where(x => x > 0).Min()
				: values.Min();

		public Point[] Create(CurveFitBase fit, double xMin, double xMax)
			=> CreatePrivate(fit, xMin, xMax).ToArray();

		private IEnumerable<Point> CreatePrivate(CurveFitBase fit, double xMin, double xMax)
		{
			if (fit is PointToPoint pointToPoint)
			{
				return CreateForPointToPoint(pointToPoint, xMin, xMax);
			}

			return CreateFitLinePoints(fit, xMin, xMax);
		}

		private IEnumerable<CurveFitData.CurveFitDataPoint> GetPointsInRange(CurveFitData data, double xMin, double xMax)
			=> data.Where(p => p.X >= xMin && p.X <= xMax);

		private List<Point> CreateForPointToPoint(PointToPoint fit, double xMin, double xMax)
		{
			List<Point> points = new List<Point>();

			CurveFitData.CurveFitDataPoint[] pointsInRange = GetPointsInRange(fit.AveragedData, xMin, xMax).ToArray();

			// At least one averaged point must lie within the limits, because First and Last throw
			// on an empty array. For example, limits 0 to 10 with data from 1 to 8 add points at 0
			// and 10 if prediction succeeds there.
			if (xMin < pointsInRange.First().X)
			{
				points.AddRange(GetPointAt(fit, xMin));
			}

			points.AddRange(pointsInRange.Select(p => new Point(p.X, p.Y)));

			if (xMax > pointsInRange.Last().X)
			{
				points.AddRange(GetPointAt(fit, xMax));
			}

			return points;
		}

		/// <summary>
		/// Yields zero or one point, so a failed prediction just leaves the end point out.
		/// </summary>
		private IEnumerable<Point> GetPointAt(CurveFitBase fit, double x)
		{
			PredictResult result = fit.CalculateY(x);
			if (result.Success)
			{
				yield return new Point(x, result.Result);
			}
		}

		private IReadOnlyList<Point> CreateFitLinePoints(CurveFitBase curveFit, double xMin, double xMax, int numPointsOverride = 0, bool useInitialEstimatesOnly = false)
		{
			// An override of 0 means the per-fit default is used.
			int pointCount = numPointsOverride == 0 
				? GetDefaultPointCountForFit(curveFit) 
				: numPointsOverride;

			RangeEnumeratorBase enumerator = GetRangeEnumerator(xMin, xMax, pointCount);
			IEnumerable<Point> linePoints = CalculateFitLinePoints(curveFit, enumerator, useInitialEstimatesOnly);
			IEnumerable<Point> calibrationPoints = CreateCalibrationFitLinePoints(curveFit, xMin, xMax, useInitialEstimatesOnly);
			
			// OrderBy is stable. Where a calibration x equals a grid x, the grid point therefore
			// comes first and is the one the duplicate filter keeps.
			return FilterAlmostIdenticalXValues(linePoints.Concat(calibrationPoints).OrderBy(x => x.X)).ToArray();
		}

		private RangeEnumeratorBase GetRangeEnumerator(double xMin, double xMax, int pointCount)
		{
			return IsXAxisLog
				? new LogArrangementRangeEnumerator(xMin, xMax, pointCount)
				: new LinearArrangementRangeEnumerator(xMin, xMax, pointCount);
		}

		private int GetDefaultPointCountForFit(CurveFitBase fit)
		{
			// Only an untransformed linear regression on linear axes gets just its two end points.
			// With a log axis or log transform the plotted line is generally not straight, so it
			// gets the full grid.
			if (fit is LinearRegression
				&& !IsXAxisLog
				&& !IsYAxisLog
				&& fit.XTransform == default(LogTransform.LogType)
				&& fit.YTransform == default(LogTransform.LogType))
			{
				return 2;
			}

			// Spline and point-to-point fits get at least one grid point per data point. For
			// example, 250 data points give 250 grid points instead of 100.
			if (fit is NormeRex.CurveFits.Fits.CubicSpline.CubicSpline || fit is PointToPoint)
			{
				return Math.Max(DefaultFitLinePointCount, fit.DataTransformed.Count);
			}

			return DefaultFitLinePointCount;
		}
		
		private IEnumerable<Point> CalculateFitLinePoints(CurveFitBase curveFit, RangeEnumeratorBase enumerator, bool useEstimatesOnly = false)
		{
			// Once the line has started, bisection is switched off and later failures are simply
			// skipped.
			bool anyIncluded = false;

			double[] xValues = enumerator.Enumerate().ToArray();
			for (int i = 0; i < xValues.Length; i++)
			{
				double x = xValues[i];
				PredictResult result = CalculateY(curveFit, x, useEstimatesOnly);
				if (result.Success)
				{
					anyIncluded = true;
					yield return new Point(x, result.Result);
				}
				else
				{
					int nextIndex = i + 1;
					// Before any success, a failing x is bisected against the next grid x, so the
					// line starts near where prediction first succeeds. For example, with grid 0,
					// 1, 2 and prediction failing below 0.3, the search yields a point at or just
					// above 0.3 before the point at 1. The last grid x has no partner and is never
					// bisected.
					if (!anyIncluded && nextIndex != xValues.Length)
					{
						result = BisectLeftMost(curveFit, x, xValues[nextIndex], useEstimatesOnly, out double xFound);
						if (result.Success)
						{
							anyIncluded = true;
							yield return new Point(xFound, result.Result);
						}
					}
				}
			}
		}

		private IEnumerable<Point> CreateCalibrationFitLinePoints(CurveFitBase curveFit, double xMin, double xMax, bool useInitialEstimatesOnly)
		{
			// Calibration x values inside the limits add predicted points at exactly those x
			// positions.
			IEnumerable<CurveFitData.CurveFitDataPoint> dataPoints = GetPointsInRange(curveFit.DataCalibration, xMin, xMax);
			foreach (CurveFitData.CurveFitDataPoint dataPoint in dataPoints)
			{
				PredictResult result = CalculateY(curveFit, dataPoint.X, useInitialEstimatesOnly);
				if (result.Success)
				{
					yield return new Point(dataPoint.X, result.Result);
				}
			}
		}

		private PredictResult CalculateY(CurveFitBase curveFit, double x, bool useEstimatesOnly = false)
		{
			// Estimates-only prediction works only for user-defined fits; any other fit throws
			// CurveFitException.
			if (!useEstimatesOnly)
			{
				return curveFit.CalculateY(x);
			}
			switch (curveFit)
			{
				case UserDefinedCompiled compiled:
					return compiled.CalculateYFromEstimates(x);
				case UserDefined userDefined:
					return userDefined.CalculateYFromEstimates(x);
				default:
					throw new CurveFitException("Curve Fit is not UserDefined.");
			}
		}
		
		private static bool ShouldPlotCalculateResult(out double y, PredictResult result)
		{
			y = result.Success ? result.Result : double.NaN;
			return result.Success;
		}

		/// <summary>
		/// Recurses toward the boundary where prediction starts to succeed; with no tolerance it
		/// stops only once xLeft itself succeeds, xRight fails, or the range cannot be split further.
		/// xFound is the x the returned result was calculated at.
		/// </summary>
		private PredictResult BisectLeftMost(CurveFitBase curveFit, double xLeft, double xRight, bool useEstimatesOnly, out double xFound)
		{
			// xFound is set before each evaluation so that it always matches the result being
			// returned.
			xFound = xLeft;
			PredictResult leftResult = CalculateY(curveFit, xLeft, useEstimatesOnly);
			if (leftResult.Success)
			{
				return leftResult;
			}

			xFound = xRight;
			PredictResult rightResult = CalculateY(curveFit, xRight, useEstimatesOnly);
			if (!rightResult.Success)
			{
				return rightResult;
			}

			double xAverage = new[] { xLeft, xRight }.Average();
			// The search ends once the interval is too narrow to split in double precision,
			// returning the succeeding right end.
			if (xAverage == xLeft || xAverage == xRight)
			{
				return rightResult;
			}

			PredictResult averageResult = CalculateY(curveFit, xAverage, useEstimatesOnly);
			// A successful midpoint moves the search left and a failing one moves it right. This
			// keeps xLeft failing and xRight succeeding.
			return averageResult.Success
				? BisectLeftMost(curveFit, xLeft, xAverage, useEstimatesOnly, out xFound)
				: BisectLeftMost(curveFit, xAverage, xRight, useEstimatesOnly, out xFound);
		}
		
		private static IEnumerable<Point> FilterAlmostIdenticalXValues(IEnumerable<Point> sorted)
		{
			// Starting at NaN makes the first comparison false, so the first point is always kept.
			// Later points are compared with the last kept x, and those within 1e-15 of it are
			// dropped.
			double lastX = double.NaN;
			foreach (Point point in sorted)
			{
				if (!(Math.Abs(lastX - point.X) < 1e-15))
				{
					yield return point;
					
					lastX = point.X;
				}
			}
		}

		private static bool IsLog(ChartAxisType chartAxisType)
			=> chartAxisType == ChartAxisType.Logarithmic;

		/// <summary>
		/// Grid size for most fits; GetDefaultPointCountForFit raises or lowers it for some fit
		/// types.
		/// </summary>
		private const int DefaultFitLinePointCount = 100;
	}
}
