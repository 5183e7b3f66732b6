/*
 * Reduces one position's XY data to a single value taken from its steepest local straight-line
 * fit. CalcData slides a window of consecutive used, non-flagged points across the data, fits a
 * line to each window through LinearRegression, and picks the window with the highest or lowest
 * slope according to the MaxIs setting. GetResult turns that window's line into the value the
 * ResultIs setting asks for and writes the description. AddSeriesForPosition then plots the
 * points, the chosen line and movable X axes at XMin and XMax. GetResult reads the _slopeIs field
 * for its description text, so it relies on CalcData having set that field first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;

namespace NormeRex.MatrixTransform.Analysis.Transforms.XYInputTransforms
{
	public class XYReductionMaximumSlope : XYReductionBase
	{
		/// <summary>
		/// Pairs one window of points with the slope and intercept of the line fitted to it, so the
		/// chosen window's X range and line stay together.
		/// </summary>
		private class SlopeResult
		{
			public List<DataPoint> Data { get; set; }
			public double Slope { get; set; }
			public double Intercept { get; set; }
		}

		/// <summary>
		/// Holds the MaxIs setting as given for the current position, before any AbsoluteLargest
		/// resolution; only GetResult reads it.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs _slopeIs;

		public XYReductionMaximumSlope(MatrixTransformAnalysisTransformsTransform transform, Layout layoutDetails)
			: base(transform, layoutDetails)
		{ }

		/// <summary>
		/// A line needs at least two points, so a missing setting or one below 2 falls back to 2.
		/// </summary>
		private int GetNumRegressionPoints()
		{
			if(ReductionSettings.NumRegressionPointsSpecified &&
						ReductionSettings.NumRegressionPoints >= 2)
				return ReductionSettings.NumRegressionPoints;

			return 2;
		}

		/// <summary>
		/// Yields points startIndex through startIndex + numItems - 1; the caller keeps this inside
		/// the array.
		/// </summary>
		private IEnumerable<DataPoint> GetNextItems(DataPoint[] dataPoints, int startIndex, int numItems)
		{
			for(int i = 0; i < numItems; ++i)
				yield return dataPoints[startIndex + i];
		}

		private IEnumerable<List<DataPoint>> GetSequentialAdjacentDataSets(List<DataPoint> dataPoints, int numRegressionPoints)
		{
			DataPoint[] points = dataPoints.ToArray();
			int numPoints = points.Length;
			// For 5 points and 3 points per window this gives 3 windows: indices 0–2, 1–3 and 2–4.
			// With fewer points than the window size the count is zero or negative, the loop never
			// runs, and CalcData later finds no slopes.
			int numSets = numPoints - numRegressionPoints + 1;
			
			for(int i = 0; i < numSets; ++i)
				yield return GetNextItems(points, i, numRegressionPoints).ToList();
		}

		/// <summary>
		/// Returns the fitted slope m and intercept c as Item1 and Item2, or null when the fit does
		/// not succeed.
		/// </summary>
		private Tuple<double, double> LinearRegression(List<DataPoint> dataPoints)
		{
			FitResult result = new LinearRegression(new CurveFitData(dataPoints.Select(
				point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)))).
				Fit(LogTransform.LogType.None, LogTransform.LogType.None);

			if(result.Success)
			{
				double m = result.Fit.FitParameters.ByParameter("m").Value;
				double c = result.Fit.FitParameters.ByParameter("c").Value;
				return new Tuple<double, double>(m, c);
			}

			return null;
		}

		override protected double? CalcData(List<DataPoint> allDataPoints, string position)
		{
			// Three views of the same input: points not in use, points in use and not flagged (the
			// only ones fitted), and all points in use, flagged or not, which are only plotted.
			List<DataPoint> flatDataPoints = allDataPoints.Where(x => !x.IsUsed).ToList();
			List<DataPoint> usedDataPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
			List<DataPoint> usedAllDataPoints = allDataPoints.Where(x => x.IsUsed).ToList();

			int numRegressionPoints = GetNumRegressionPoints();

			List<List<DataPoint>> dataSets = GetSequentialAdjacentDataSets(usedDataPoints, numRegressionPoints).ToList();

			// Each window gets its own linear fit. Its slope and intercept are read from the fit
			// result, and windows whose fit fails are skipped.
			List<SlopeResult> slopes = dataSets.Select(
				points => new { points, regression = LinearRegression(points) }).Where(
				slope => slope.regression != null).Select(
				slope => new SlopeResult { Data = slope.points, Slope = slope.regression.Item1, Intercept = slope.regression.Item2 }).
				ToList();

			// No windows, or no successful fits, leaves nothing to choose from, so the position's
			// result is NaN.
			if(!slopes.Any())
			{
				Logger.WriteCalculationLog(string.Format("Position {0} Noslopes found. ", position), Logger.AnalysisLoggerLevel.Summary);
				return double.NaN;
			}

			SlopeResult maxSlope;

			dynamic slopeIs = (ReductionSettings.MaxIsSpecified ? ReductionSettings.MaxIs :
				MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.AbsoluteLargest);

			_slopeIs = slopeIs;

			// AbsoluteLargest becomes a direction by fitting one line through all used,
			// non-flagged points. A zero overall slope counts as an increase. _slopeIs keeps the
			// setting as given, so the description text stays empty in this mode. If that fit
			// fails, the window with the largest absolute slope gives the direction.
			if(slopeIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.AbsoluteLargest)
			{
				Tuple<double, double> overallFit = LinearRegression(usedDataPoints);
				double overallSlope = (overallFit != null ? overallFit.Item1 :
					slopes.OrderByDescending(x => Math.Abs(x.Slope)).First().Slope);
				slopeIs = (overallSlope >= 0 ? MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.MaximumIncrease :
					MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.MaximumDecrease);
			}

			// MaximumIncrease picks the largest slope; any other value picks the smallest, that is
			// the most negative. Both sorts are stable, so among equal slopes the earliest window
			// wins.
			maxSlope = (slopeIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.MaximumIncrease ?
				slopes.OrderByDescending(x => x.Slope).First() : slopes.OrderBy(x => x.Slope).First());

			// This counts every window, including any whose fit failed.
			int count = dataSets.Count;
			// usedDataPoints is not empty here, because at least one window was built from it.
			double result = GetResult(maxSlope, usedDataPoints.First(), position);
			Logger.WriteCalculationLog(
				string.Format("Position {0} {1} slopes compared. Maximum slope is {2}...", position, count, result),
				Logger.AnalysisLoggerLevel.Summary);

			AddSeriesForPosition(usedAllDataPoints, flatDataPoints, maxSlope, position, GetPositionById(position, LayoutDetails.Width));

			return result;
		}

		/// <summary>
		/// Works from the centre of the chosen window's X range and the fitted line at that centre,
		/// then switches on ResultIs (default SlopeValue) to pick which value becomes the result.
		/// </summary>
		private double GetResult(SlopeResult maxSlope, DataPoint firstDataPoint, string position)
		{
			var resultIs = (ReductionSettings.ResultIsSpecified ? (MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs)ReductionSettings.ResultIs :
				MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.SlopeValue);

			double x, y;

			// For a window with X values 2, 3 and 4, slope 2 and intercept 1, the centre is x = 3
			// and the line gives y = 7.
			double xMaximumSlope = (maxSlope.Data.First().X + maxSlope.Data.Last().X) / 2;
			double yMaximumSlope = xMaximumSlope * maxSlope.Slope + maxSlope.Intercept;

			// The AbsoluteLargest setting gives an empty suffix, so the description then reads
			// just "Maximum Slope".
			string slopeText = _slopeIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.MaximumDecrease ?
				" fastest decrease" : (_slopeIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.MaximumIncrease ? " fastest increase" : "");

			switch(resultIs)
			{
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.SlopeValue:

					x = maxSlope.Slope;
					
					Logger.WriteCalculationLog(string.Format("Maximum slope is {0}", FormatValueAsOutputMatxix(x)), Logger.AnalysisLoggerLevel.Summary);
					AddDescription(position, string.Format("Maximum Slope{0} occurs at ([[{1}]], [[{2}]]), result is [[{3}]]", slopeText,
						FormatValueAsDefault(xMaximumSlope), FormatValueAsDefault(yMaximumSlope), FormatValueAsOutputMatxix(x)));
					break;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.XAtSlopeCentre:

					x = xMaximumSlope;
					Logger.WriteCalculationLog(string.Format("X at the centre of the determined maximum slope is {0}...", x), Logger.AnalysisLoggerLevel.Summary);
					AddDescription(position, string.Format("Maximum Slope{0} occurs at ([[{1}]], [[{2}]]), result is [[{3}]]", slopeText,
						FormatValueAsDefault(xMaximumSlope), FormatValueAsDefault(yMaximumSlope), FormatValueAsOutputMatxix(x)));
					break;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YAtSlopeCentre:

					x = xMaximumSlope * maxSlope.Slope + maxSlope.Intercept;
					Logger.WriteCalculationLog(string.Format("Y at the centre of the determined maximum slope is {0}...", x), Logger.AnalysisLoggerLevel.Summary);
					AddDescription(position, string.Format("Maximum Slope{0} occurs at ([[{1}]], [[{2}]]), result is [[{3}]]", slopeText,
						FormatValueAsDefault(xMaximumSlope), FormatValueAsDefault(yMaximumSlope), FormatValueAsOutputMatxix(x)));
					break;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.XAtSlopeCentreRelativeToXMin:

					// Offset from the X of the first used, non-flagged point; with that point at x
					// = 1 and a centre of 3, the result is 2.
					x = xMaximumSlope - firstDataPoint.X;
					Logger.WriteCalculationLog(
						string.Format("X at the centre of the determined maximum slope relative to the first not-flagged data point >= XMin is {0}...", x),
						Logger.AnalysisLoggerLevel.Summary);
					AddDescription(position, string.Format("Maximum Slope{0} occurs at ([[{1}]], [[{2}]]), result is [[{3}]]", slopeText,
						FormatValueAsDefault(xMaximumSlope), FormatValueAsDefault(yMaximumSlope), FormatValueAsOutputMatxix(x)));
					break;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YAtSlopeCentreRelativeToXMin:

					// The fitted Y at the centre minus the measured Y of the first used,
					// non-flagged point, not the line's value there.
					x = xMaximumSlope * maxSlope.Slope + maxSlope.Intercept - firstDataPoint.Y;
					Logger.WriteCalculationLog(
						string.Format("Y at the centre of the determined maximum slope relative to the first not-flagged data point >= XMin is {0}...", x),
						Logger.AnalysisLoggerLevel.Summary);
					AddDescription(position, string.Format("Maximum Slope{0} occurs at ([[{1}]], [[{2}]]), result is [[{3}]]", slopeText,
						FormatValueAsDefault(xMaximumSlope), FormatValueAsDefault(yMaximumSlope), FormatValueAsOutputMatxix(x)));
					break;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YValueWithXForExtrapolation:

					// Without an expression the window centre X is used, and an error is logged.
					if(string.IsNullOrEmpty(ReductionSettings.XForExtrapolation))
					{
						WriteToErrorAndCalculationLog(
							string.Format("XForExtrapolation settings is not specified."), null, -1);

						x = (maxSlope.Data.Last().X + maxSlope.Data.First().X) / 2;

						WriteToErrorAndCalculationLog(
							string.Format("Used value is X at the centre of the determined maximum slope: {0}", x), null, -1);
					}
					else
					{
						Evaluator evaluator = GetEvaluator();
						double evaluatorResult;
						// A non-empty string back from EvaluateSafe is treated as a failed
						// evaluation, and the window centre X is used instead.
						if(!string.IsNullOrEmpty(EvaluatorHelper.EvaluateSafe(evaluator,
								ReductionSettings.XForExtrapolation as string, out evaluatorResult)))
						{
							WriteToErrorAndCalculationLog(
								string.Format("Unable to evaluate XForExtrapolation expression for {0} position.", position), position, -1);
							
							x = (maxSlope.Data.Last().X + maxSlope.Data.First().X) / 2;

							WriteToErrorAndCalculationLog(
								string.Format("Used value is X at the centre of the determined maximum slope: {0}", x), position, -1);
						}
						else
						{
							Logger.WriteCalculationLog(string.Format("X for extrapolation value is: {0}", evaluatorResult),
								Logger.AnalysisLoggerLevel.Detailed);

							x = evaluatorResult;
						}
					}

					// Extends the chosen window's line to x. With slope 2, intercept 1 and x = 10,
					// the result is 21.
					y = (x * maxSlope.Slope + maxSlope.Intercept);

					Logger.WriteCalculationLog(
						string.Format("Value calculated from the determined maximum slope using the X value is {0}...", y),
						Logger.AnalysisLoggerLevel.Summary);

					AddDescription(position, string.Format("Maximum Slope{0} occurs at ([[{1}]], [[{2}]]), result is [[{3}]]", slopeText,
						FormatValueAsDefault(xMaximumSlope), FormatValueAsDefault(yMaximumSlope), FormatValueAsOutputMatxix(y)));
					// The switch returns x, so the extrapolated Y is copied into it.
					x = y;
					break;

				default:
					// Reached for any ResultIs value without a case above.
					throw new ArgumentException(string.Format("{0} is not supported.", resultIs));
			}

			return x;
		}

		override protected bool ValidateTransformSettings()
		{
			return ValidateEvaluatorAndSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope>();
		}

		override public AnalysisControl CreateAnalysisControl(string id)
		{
			return base.GetAnalysisControl(id, "Maximum Slope", "Position", true);
		}

		/// <summary>
		/// The first list is every point in use, flagged ones included; the second is the points
		/// not in use.
		/// </summary>
		private void AddSeriesForPosition(List<DataPoint> usedpoints, List<DataPoint> unusedDataPoints, SlopeResult maxSlope,
			string position, int zSeriesNum)
		{
			AddSeriesForPosition(usedpoints, position, NormeRex.Data.Helpers.PointType.Unused, zSeriesNum);
			AddSeriesForPosition(unusedDataPoints, position, NormeRex.Data.Helpers.PointType.Flagged, zSeriesNum);

			// The line is built from the plotted points' range, not just the chosen window.
			List<DataPoint> slopeLine = GetSlopeLine(usedpoints, maxSlope);
			AddLine(slopeLine, position, NormeRex.Data.Helpers.PointType.MaxSlopeLine, zSeriesNum);

			// The label sits on the line's first point: the lowest-Y end, or the lowest-X end when
			// the line is flat.
			AddAnnotation(slopeLine.FirstOrDefault(), position, string.Format("Maximum slope ({0})", maxSlope.Slope), NormeRex.Data.Helpers.PointType.MaxSlopeLine);

			AddXMovableAxis(position, XMin, zSeriesNum, true);
			AddXMovableAxis(position, XMax, zSeriesNum, false);
		}

		/// <summary>
		/// Returns two points on the chosen line that span the plotted data. A sloped line spans
		/// the data's Y range; a flat one spans its X range. Each new point keeps the Index of the
		/// point it came from.
		/// </summary>
		private List<DataPoint> GetSlopeLine(List<DataPoint> usedpoints, SlopeResult maxSlope)
		{
			// Below this magnitude the slope is treated as zero. Otherwise (y − c) / m would
			// divide by a near-zero value and give extreme X values.
			double minSlope = 0.00000001;

			if(Math.Abs(maxSlope.Slope) > minSlope)
			{
				// Solves the line for X at the lowest and highest Y. With slope 2, intercept 1 and
				// Y from 3 to 11, the ends fall at x = 1 and x = 5.
				List<DataPoint> orderedY = usedpoints.OrderBy(x => x.Y).ToList();
				return new[] { orderedY.First(), orderedY.Last() }.Select(
					p => new DataPoint(p.Index, (p.Y - maxSlope.Intercept) / maxSlope.Slope, p.Y, isUsed: true, isFlagged: false)).ToList();
			}
			else
			{
				// For a flat line, draws a horizontal line at the intercept from the lowest to the
				// highest X.
				List<DataPoint> orderedX = usedpoints.OrderBy(x => x.X).ToList();
				return new[] { orderedX.First(), orderedX.Last() }.Select(
					p => new DataPoint(p.Index, p.X, maxSlope.Intercept, isUsed: true, isFlagged: false)).ToList();
			}
		}
	}
}
