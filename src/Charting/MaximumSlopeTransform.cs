/*
 * Reduces each partition of an XY curve to one value taken from its steepest straight stretch.
 * ValidateSettingsCore resolves the settings into SlopeIs, ResultIs and NumRegressionPoints.
 * CalculateArea then slides a window of NumRegressionPoints consecutive unflagged points along the
 * curve and fits a line to each window through GetRegression. It keeps the window with the highest
 * or the lowest slope. CalcResult turns that window into the requested value and writes it to the
 * log and the text content, and LogDataAndRegression adds the chart series and the annotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{
	internal sealed class MaximumSlopeTransform : XYReductionTransform2<MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope>
	{
		public MaximumSlopeTransform(Transform transform, ITransformContext context) : base(transform, context)
		{
		}

		/// <summary>
		/// Stays Auto when the setting is absent or Auto. CalculateArea resolves Auto only in a
		/// local variable, so GetMaxIsStr and the settings list still report no direction.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs SlopeIs { get; set; }

		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs ResultIs { get; set; }

		/// <summary>
		/// At least 2 once settings are validated; see GetNumRegressionPoints.
		/// </summary>
		private int NumRegressionPoints { get; set; }

		/// <summary>
		/// Expression text evaluated in GetExtrapolationX; when it is null or empty, the X at the
		/// window centre is used instead.
		/// </summary>
		private string XForExtrapolation => this.TransformSettings.XForExtrapolation;

		/// <summary>
		/// Lazily yields segmentLength consecutive points from startIndex, and the caller's ToList
		/// copies them into one window. The caller keeps startIndex + segmentLength within the
		/// array.
		/// </summary>
		private IEnumerable<XYDataPoint> SplitIntoSegments(XYDataPoint[] dataPoints, int startIndex, int segmentLength)
		{
			for(var resultIndex = 0; resultIndex < segmentLength; ++resultIndex)
			{
				yield return dataPoints[startIndex + resultIndex];
			}
		}

		protected override double? CalculateArea(DataPointPartition partition, string outputPositionDisplayName)
		{
			// Each window becomes a pair of its points and its fit. Windows whose fit fails are
			// dropped before ranking, so the count logged below covers only fitted windows.
			var segmentSource = this.SplitIntoSegments(partition.UnflaggedPoints, this.NumRegressionPoints)
				.Select(segment => new
				{
					data = segment,
					regression = this.GetRegression(segment)
				}).Where(_ => _.regression != null)
				.Select(_ => new SlopeWindow
				{
					Data = _.data,
					Slope = _.regression.Item1,
					Intercept = _.regression.Item2
				})
				.ToList();
			// Reached when the curve has fewer unflagged points than one window needs, or when no
			// window could be fitted. The position then gets no result and no chart series.
			if(!segmentSource.Any())
			{
				this.CurrentLog.Write("No slopes found", CalculationLogLevel.Detailed);
				return null;
			}
			// Local copy, so resolving Auto below leaves SlopeIs unchanged.
			var maxIs = this.SlopeIs;
			if(maxIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.Auto)
			{
				// Auto picks the direction from one fit over all unflagged points. A slope of
				// exactly 0 counts as an increase. If that fit fails, the window with the largest
				// absolute slope gives the direction.
				var overallFit = this.GetRegression(partition.UnflaggedPoints);
				var overallSlope = overallFit != null ? overallFit.Item1 : segmentSource.OrderByDescending(_ => Math.Abs(_.Slope)).First().Slope;
				maxIs = overallSlope >= 0 ? MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.FastestIncrease : MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.FastestDecrease;
			}
			// OrderBy and OrderByDescending are stable, so among windows with equal slopes the
			// earliest one along the curve wins. FastestDecrease picks the most negative slope:
			// slopes 3, -1 and -4 give -4.
			var maxSlope = maxIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.FastestIncrease ? segmentSource.OrderByDescending(_ => _.Slope).First() : segmentSource.OrderBy(_ => _.Slope).First();
			// Relative results are measured from the first unflagged point of the partition, not
			// from the start of the chosen window.
			var result = this.CalcResult(maxSlope, partition.UnflaggedPoints.First(), outputPositionDisplayName);
			var slopesComparedCount = segmentSource.Count;
			var log = this.CurrentLog.Write($"{slopesComparedCount} slopes compared. Maximum slope is {result}", CalculationLogLevel.Detailed);
			// The chart gets the partition's used and unused points, not only the unflagged points
			// the windows were built from.
			this.LogDataAndRegression(partition.UsedPoints, partition.UnusedPoints, maxSlope, outputPositionDisplayName, this.GetPositionNumber(outputPositionDisplayName));
			return result;
		}

		/// <summary>
		/// Builds sliding windows with a step of one point. With 5 points and 3 per window,
		/// lastStartIndex is 5 - 3 + 1 = 3, which gives windows starting at 0, 1 and 2. When there
		/// are fewer points than one window needs, lastStartIndex is 0 or less and nothing is
		/// yielded.
		/// </summary>
		private IEnumerable<List<XYDataPoint>> SplitIntoSegments(IReadOnlyList<XYDataPoint> dataPoints, int numRegressionPoints)
		{
			var dataArray = dataPoints.ToArray();
			var lastStartIndex = dataArray.Length - numRegressionPoints + 1;
			for(var resultIndex = 0; resultIndex < lastStartIndex; ++resultIndex)
			{
				yield return this.SplitIntoSegments(dataArray, resultIndex, numRegressionPoints).ToList();
			}
		}

		/// <summary>
		/// Fits y = m x + c and returns m as Item1 and c as Item2, or null when the fit reports
		/// failure. CalculateArea uses null both to drop a window and, in Auto mode, to fall back
		/// to the windows for the direction.
		/// </summary>
		private Tuple<double, double> GetRegression(IReadOnlyList<XYDataPoint> dataPoints)
		{
			var linearRegression = new LinearRegression(new CurveFitData(dataPoints.Select(_ => new CurveFitData.CurveFitDataPoint(_.X, _.Y)))).Fit();
			if(!linearRegression.Success)
			{
				return null;
			}
			var slope = linearRegression.Fit.FitParameters.ByParameter("m").Value;
			var intercept = linearRegression.Fit.FitParameters.ByParameter("c").Value;
			return new Tuple<double, double>(slope, intercept);
		}

		private double? CalcResult(SlopeWindow maxSlope, XYDataPoint startPoint, string outputPositionDisplayName)
		{
			// The centre is the midpoint between the window's first and last X, not the mean of
			// its X values: X values 2, 4 and 10 give 6. centerY is the fitted line at that X, not
			// a measured point.
			var centerX = (maxSlope.Data.First().X + maxSlope.Data.Last().X) / 2;
			var centerY = centerX * maxSlope.Slope + maxSlope.Intercept;
			// Empty when SlopeIs is Auto, so the text then names no direction.
			var maxIsStr = this.GetMaxIsStr().ToLower();
			var maxIsPart = string.IsNullOrEmpty(maxIsStr) ? string.Empty : $" {maxIsStr}";
			// Every case writes the same text with the centre point and differs only in the value
			// it logs and returns.
			switch(this.ResultIs)
			{
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.Slope:
					var slope = (double)maxSlope.Slope;
					this.CurrentLog.Write("Maximum slope is " + this.FormatValueAsOutputMatrix(slope, string.Empty), CalculationLogLevel.Detailed);
					this.AddTextContent(outputPositionDisplayName, "Maximum Slope" + maxIsPart + " occurs at (" + this.FormatValueAsDefault(centerX, this.XAxisUnits) + ", " + this.FormatValueAsDefault(centerY, this.YAxisUnits) + "), result is [[" + this.FormatValueAsOutputMatrix(slope, string.Empty) + "]]");
					return slope;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.XAtCentreAbsolute:
					var xAtCenterAbsolute = (double)centerX;
					this.CurrentLog.Write($"X at the centre of the determined maximum slope is {xAtCenterAbsolute}", CalculationLogLevel.Detailed);
					this.AddTextContent(outputPositionDisplayName, "Maximum Slope" + maxIsPart + " occurs at (" + this.FormatValueAsDefault(centerX, this.XAxisUnits) + ", " + this.FormatValueAsDefault(centerY, this.YAxisUnits) + "), result is [[" + this.FormatValueAsOutputMatrix(xAtCenterAbsolute, string.Empty) + "]]");
					return xAtCenterAbsolute;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YAtCentreAbsolute:
					var yAtCenterAbsolute = (double)(centerX * maxSlope.Slope + maxSlope.Intercept);
					this.CurrentLog.Write($"Y at the centre of the determined maximum slope is {yAtCenterAbsolute}", CalculationLogLevel.Detailed);
					this.AddTextContent(outputPositionDisplayName, "Maximum Slope" + maxIsPart + " occurs at (" + this.FormatValueAsDefault(centerX, this.XAxisUnits) + ", " + this.FormatValueAsDefault(centerY, this.YAxisUnits) + "), result is [[" + this.FormatValueAsOutputMatrix(yAtCenterAbsolute, string.Empty) + "]]");
					return yAtCenterAbsolute;
				// A centre at X 6 with the first unflagged point at X 1 gives 5.
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.XAtCentreRelative:
					var xAtCenterRelative = (double)(centerX - startPoint.X);
					this.CurrentLog.Write($"X at the centre of the determined maximum slope relative to the first not-flagged data point >= XMin is {xAtCenterRelative}", CalculationLogLevel.Detailed);
					this.AddTextContent(outputPositionDisplayName, "Maximum Slope" + maxIsPart + " occurs at (" + this.FormatValueAsDefault(centerX, this.XAxisUnits) + ", " + this.FormatValueAsDefault(centerY, this.YAxisUnits) + "), result is [[" + this.FormatValueAsOutputMatrix(xAtCenterRelative, string.Empty) + "]]");
					return xAtCenterRelative;
				// Fitted Y at the centre minus the measured Y of the first unflagged point.
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YAtCentreRelative:
					var yAtCenterRelative = (double)(centerX * maxSlope.Slope + maxSlope.Intercept - startPoint.Y);
					this.CurrentLog.Write($"Y at the centre of the determined maximum slope relative to the first not-flagged data point >= XMin is {yAtCenterRelative}", CalculationLogLevel.Detailed);
					this.AddTextContent(outputPositionDisplayName, "Maximum Slope" + maxIsPart + " occurs at (" + this.FormatValueAsDefault(centerX, this.XAxisUnits) + ", " + this.FormatValueAsDefault(centerY, this.YAxisUnits) + "), result is [[" + this.FormatValueAsOutputMatrix(yAtCenterRelative, string.Empty) + "]]");
					return yAtCenterRelative;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.ExtrapolatedY:
					var extrapolationX = this.GetExtrapolationX(maxSlope);
					// When the expression cannot be evaluated, the position gets no result and no
					// text content; GetExtrapolationX has already logged why.
					if(!extrapolationX.HasValue)
					{
						return default(double?);
					}
					var yForExtrapolation = (double)(extrapolationX.Value * maxSlope.Slope + maxSlope.Intercept);
					this.CurrentLog.Write($"Value calculated from the determined maximum slope using the X value is {yForExtrapolation}", CalculationLogLevel.Detailed);
					this.AddTextContent(outputPositionDisplayName, "Maximum Slope" + maxIsPart + " occurs at (" + this.FormatValueAsDefault(centerX, this.XAxisUnits) + ", " + this.FormatValueAsDefault(centerY, this.YAxisUnits) + "), result is [[" + this.FormatValueAsOutputMatrix(yForExtrapolation, string.Empty) + "]]");
					return yForExtrapolation;
				// Any other enum value stops the calculation with an exception.
				default:
					throw new ArgumentException($"{this.ResultIs} is not supported.");
			}
		}

		/// <summary>
		/// With no expression it falls back to the window centre, the same X as centerX in
		/// CalcResult, so ExtrapolatedY then equals YAtCentreAbsolute. Otherwise it evaluates the
		/// expression and returns null when the evaluator reports an error.
		/// </summary>
		private double? GetExtrapolationX(SlopeWindow maxSlope)
		{
			if(string.IsNullOrEmpty(this.XForExtrapolation))
			{
				var calculatedX = this.DefaultXForExtrapolation(maxSlope);
				this.NoXForExtrapolationWarning(calculatedX);
				return calculatedX;
			}
			double extrapolationX;
			// Evaluate returns an error text. A null or empty one means extrapolationX holds the
			// value.
			var errorMessage = this.GetEvaluator().Evaluate(this.XForExtrapolation, out extrapolationX);
			if(!string.IsNullOrEmpty(errorMessage))
			{
				this.XForExtrapolationErrorMessage(errorMessage);
				return default(double?);
			}
			this.CurrentLog.Write($"X for extrapolation value is {this.XForExtrapolation} = {extrapolationX}", CalculationLogLevel.Detailed);
			return extrapolationX;
		}

		private double DefaultXForExtrapolation(SlopeWindow maxSlope)
		{
			return (maxSlope.Data.Last().X + maxSlope.Data.First().X) * 0.5;
		}

		private void NoXForExtrapolationWarning(double defaultX)
		{
			var log = this.CurrentLog.Write($"XForExtrapolation setting is not specified. Used value is X at the centre of the determined maximum slope: {defaultX}", CalculationLogLevel.Detailed);
		}

		private void XForExtrapolationErrorMessage(string errorMessage)
		{
			var log = this.CurrentLog.Write($"Unable to evaluate XForExtrapolation expression '{this.XForExtrapolation}': {errorMessage}. The output position is flagged.", CalculationLogLevel.Detailed);
		}

		/// <summary>
		/// Never rejects settings; it only resolves them into properties with the defaults Auto,
		/// Slope and 2. CalculateArea reads those properties, so it relies on this having run
		/// first.
		/// </summary>
		protected override bool ValidateSettingsCore(out string errorMessage)
		{
			errorMessage = default(string);
			this.SlopeIs = this.GetSlopeIs();
			this.ResultIs = this.GetResultIs();
			this.NumRegressionPoints = this.GetNumRegressionPoints();
			return true;
		}

		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs GetSlopeIs()
		{
			if(!this.TransformSettings.MaxIsSpecified)
			{
				return MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.Auto;
			}
			return this.TransformSettings.MaxIs;
		}

		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs GetResultIs()
		{
			if(!this.TransformSettings.ResultIsSpecified)
			{
				return MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.Slope;
			}
			return this.TransformSettings.ResultIs;
		}

		private int GetNumRegressionPoints()
		{
			// Fewer than two points cannot define a line, so an absent value and 0, 1 or negative
			// values all become 2.
			if(!this.TransformSettings.NumRegressionPointsSpecified || (this.TransformSettings.NumRegressionPoints < 2))
			{
				return 2;
			}
			return this.TransformSettings.NumRegressionPoints;
		}

		/// <summary>
		/// Display text for the configured direction. Auto and any other value give an empty
		/// string, which callers treat as no direction.
		/// </summary>
		private string GetMaxIsStr()
		{
			string maxIs;
			switch(this.SlopeIs)
			{
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.FastestIncrease:
					maxIs = "Fastest increase";
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeMaxIs.FastestDecrease:
					maxIs = "Fastest decrease";
					break;
				default:
					maxIs = string.Empty;
					break;
			}
			return maxIs;
		}

		/// <summary>
		/// Labels for the settings list; values not listed fall back to their enum name.
		/// </summary>
		private string GetDiplayResultIs()
		{
			string resultIs;
			switch(this.ResultIs)
			{
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.Slope:
					resultIs = MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.Slope.ToString();
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.XAtCentreAbsolute:
					resultIs = "X At Centre Absolute";
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YAtCentreAbsolute:
					resultIs = "Y At Centre Absolute";
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.XAtCentreRelative:
					resultIs = "X At Centre Relative";
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.YAtCentreRelative:
					resultIs = "Y At Centre Relative";
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.ExtrapolatedY:
					resultIs = "Extrapolated Y";
					break;
				default:
					resultIs = this.ResultIs.ToString();
					break;
			}
			return resultIs;
		}

		/// <summary>
		/// Base settings come first, then the direction (Auto when none is set), the window size
		/// and the result kind. The extrapolation expression is listed only for ExtrapolatedY.
		/// </summary>
		protected override IEnumerable<string> EnumerateTransformSettings()
		{
			foreach(var setting in base.EnumerateTransformSettings())
			{
				yield return setting;
			}
			var maxIs = "Max is: " + (!string.IsNullOrEmpty(this.GetMaxIsStr()) ? this.GetMaxIsStr() : "Auto");
			yield return maxIs;
			var numRegressionPoints = $"Num Regression Points: {this.NumRegressionPoints}";
			yield return numRegressionPoints;
			var resultIs = "Result is: " + this.GetDiplayResultIs();
			yield return resultIs;
			if(this.ResultIs == MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlopeResultIs.ExtrapolatedY)
			{
				var xForExtrapolation = "X For Extrapolation: " + this.FormatSettingStringValue(this.TransformSettings.XForExtrapolation);
				yield return xForExtrapolation;
			}
		}

		/// <summary>
		/// Adds the chart for one position: used points as Data, unused points as Regression, and
		/// the two ends of the chosen window's line as an Extrapolation marker series. It annotates
		/// the first end of that line and adds the XMin and XMax limits.
		/// </summary>
		private void LogDataAndRegression(IReadOnlyList<XYDataPoint> usedPoints, IReadOnlyList<XYDataPoint> unusedPoints, SlopeWindow maxSlope, string outputPositionDisplayName, int positionNumber)
		{
			this.AddFlaggableSeries(usedPoints, outputPositionDisplayName, PointType.Data, positionNumber, this.InputMatrix.ZIndex);
			this.AddFlaggableSeries(unusedPoints, outputPositionDisplayName, PointType.Regression, positionNumber, this.InputMatrix.ZIndex);
			var extrapolatedPoints = this.GetExtrapolatedPointsX(usedPoints, maxSlope);
			this.AddMarkerSeries(extrapolatedPoints, outputPositionDisplayName, PointType.Extrapolation, positionNumber);
			this.AddAnnotation(extrapolatedPoints.FirstOrDefault(), outputPositionDisplayName, $"Maximum slope ({maxSlope.Slope})", PointType.Extrapolation);
			this.AddExtremeSeries(outputPositionDisplayName, this.XMin, positionNumber, true);
			this.AddExtremeSeries(outputPositionDisplayName, this.XMax, positionNumber, false);
		}

		private IReadOnlyList<XYDataPoint> GetExtrapolatedPointsX(IReadOnlyList<XYDataPoint> dataPoints, SlopeWindow maxSlope)
		{
			// With a slope whose magnitude is above 1e-8, the line spans the Y range of the
			// points: the lowest-Y and highest-Y points give x = (y - c) / m. For example, m = 2,
			// c = 1 and Y from 3 to 11 give X from 1 to 5.
			if(Math.Abs(maxSlope.Slope) > 1e-8)
			{
				var straightLineDataPoints = dataPoints.OrderBy(_ => _.Y).ToList();
				return new[] { straightLineDataPoints.First(), straightLineDataPoints.Last() }.Select(_ => new XYDataPoint(_.Index, (_.Y - maxSlope.Intercept) / maxSlope.Slope, _.Y, true, false)).ToList();
			}
			// For a near-flat slope, dividing by it would give huge X values, so the line spans
			// the X range at the height of the intercept and the slope is treated as 0.
			var flatLineDataPoints = dataPoints.OrderBy(_ => _.X).ToList();
			return new[] { flatLineDataPoints.First(), flatLineDataPoints.Last() }.Select(_ => new XYDataPoint(_.Index, _.X, maxSlope.Intercept, true, false)).ToList();
		}

		public override AnalysisControl CreateAnalysisControl(string id)
		{
			return this.BuildAnalysisControl(id, "Maximum Slope", "Position", true);
		}

		/// <summary>
		/// One fitted window: its consecutive points and the slope and intercept of the line
		/// through them.
		/// </summary>
		private class SlopeWindow
		{
			public List<XYDataPoint> Data { get; set; }

			public double Slope { get; set; }

			public double Intercept { get; set; }
		}
	}
}
