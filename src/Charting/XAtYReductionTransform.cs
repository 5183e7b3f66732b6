/*
 * Finds the X at which a series of XY points reaches a Y cursor level, using linear interpolation
 * between the first pair of consecutive unflagged points that straddle that level. The base
 * reduction class calls CalculateArea with a partition of points. CalculateArea evaluates the
 * cursor expression and optionally offsets it by a reference Y. It then looks for an exact hit or
 * a crossing, converts the found X through the ResultIs mode, and adds chart series and a text
 * message on every exit path. CursorType and ResultIs are assigned only in ValidateSettingsCore,
 * so the calculation relies on validation having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
	internal sealed class XAtYReductionTransform : XYReductionTransform2<MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtY>
	{
		#region Constructors

		public XAtYReductionTransform(Transform transform, ITransformContext transformContext)
			: base(transform, transformContext)
		{
		}

		#endregion

		#region Propeties

		/// <summary>
		/// Chooses whether the cursor is used as given or added to the Y of the first measured
		/// point or of the first in-range point.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType CursorType { get; set; }
		/// <summary>
		/// Chooses whether the found X is returned as is or made relative by subtracting the X of
		/// the first measured point or of the first in-range point.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs ResultIs { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Returns the crossing X, or null when the cursor cannot be evaluated or no pair straddles
		/// it. An exact Y match anywhere in the list wins over an earlier crossing, because the
		/// match check runs on every iteration. Example: points (0,1), (2,5), (4,3) with cursor 4
		/// give pair index 0, slope 2, intercept 1 and X = (4 - 1) / 2 = 1.5.
		/// </summary>
		protected override double? CalculateArea(DataPointPartition reductionParameters, string reductionKindText)
		{
			// The first of AllDataPoints serves as the "first measured" reference, while
			// UnflaggedPoints supplies the "first in range" reference. First() throws on an empty
			// list.
			double? yCursorRaw = EvaluateYCursorRaw(reductionParameters.UnflaggedPoints, reductionParameters.AllDataPoints.First());

			// This value is passed only to the chart series calls below and does not affect the
			// computed X.
			int indexOfLargestYLessThanYCursor = GetPositionNumber(reductionKindText);

			if (!yCursorRaw.HasValue)
			{
				WriteToOutputDebugIfEnabled(
				  reductionParameters.AllDataPoints,
				  reductionParameters.UsedPoints,
				  reductionParameters.UnusedPoints,
				  null,
				  reductionKindText,
				  indexOfLargestYLessThanYCursor);

				AddTextContent(reductionKindText, "Unable to evaluate Cursor([[" + TransformSettings.Cursor + "]]) expression for " + reductionKindText + " position.");
				return null;
			}

			// -1 means no straddling pair has been found yet. Once set, it is not overwritten, so
			// only the first crossing is kept.
			var firstMaxIndex = -1;

			for (var j = 0; j < reductionParameters.UnflaggedPoints.Count; j++)
			{
				XYDataPoint dataAtPosition = reductionParameters.UnflaggedPoints[j];
				// This is exact double equality, so a Y that differs from the cursor by rounding
				// falls through to the crossing test.
				if (dataAtPosition.Y == yCursorRaw.Value)
				{
					_ = CurrentLog.Write($"The data point ({dataAtPosition.X}, {dataAtPosition.Y}) falls exactly on the Y cursor position({yCursorRaw.Value})", CalculationLogLevel.Detailed);

					var xInterpolated = EvaluateXResult(
						reductionParameters.UnflaggedPoints,
						reductionParameters.AllDataPoints.First(), dataAtPosition.X);

					WriteToOutputDebugIfEnabled(
						 reductionParameters.AllDataPoints,
						 reductionParameters.UsedPoints,
						 reductionParameters.UnusedPoints,
						 dataAtPosition,
						 reductionKindText,
						 indexOfLargestYLessThanYCursor);

					WriteReductionMessage(reductionKindText, yCursorRaw.Value, xInterpolated);
					return xInterpolated;
				}

				if (firstMaxIndex == -1)
				{
					// Guards the j + 1 access, so the last point never starts a pair.
					if (j < reductionParameters.UnflaggedPoints.Count - 1)
					{
						// The inequalities are strict, so a neighbour equal to the cursor does not
						// count as a crossing. That point is instead caught by the exact-match
						// check on the next iteration. Both rising and falling crossings qualify.
						if (((dataAtPosition.Y < yCursorRaw.Value) && (reductionParameters.UnflaggedPoints[j + 1].Y > yCursorRaw.Value))
								|| ((dataAtPosition.Y > yCursorRaw.Value) && (reductionParameters.UnflaggedPoints[j + 1].Y < yCursorRaw.Value)))
						{
							firstMaxIndex = j;
						}
					}
				}
			}

			// This branch covers lists where every point lies on one side of the cursor, including
			// lists with fewer than two unflagged points.
			if (firstMaxIndex == -1 || firstMaxIndex == reductionParameters.UnflaggedPoints.Count - 1)
			{
				_ = CurrentLog.Write($"The cursor Y {yCursorRaw.Value} is out of the range of the data points.", CalculationLogLevel.Summary);

				WriteToOutputDebugIfEnabled(
				  reductionParameters.AllDataPoints,
				  reductionParameters.UsedPoints,
				  reductionParameters.UnusedPoints,
				  null,
				  reductionKindText,
				  indexOfLargestYLessThanYCursor);

				WriteReductionMessage(reductionKindText, yCursorRaw.Value, null);
				return null;
			}

			XYDataPoint startPoint = reductionParameters.UnflaggedPoints[firstMaxIndex];
			XYDataPoint endPoint = reductionParameters.UnflaggedPoints[firstMaxIndex + 1];

			// Slope of the line through the two bracketing points; their Ys lie on opposite sides
			// of the cursor, so they differ and the slope is never zero. Equal X values in the
			// pair make it infinite, and that X is the result. Example: (1, 2) and (3, 6) give
			// slope 2.
			var slop = (endPoint.Y - startPoint.Y) / (endPoint.X - startPoint.X);
			// Following the example above, slope 2 gives intercept 2 - 2 * 1 = 0, and a cursor of
			// 4 then yields X = (4 - 0) / 2 = 2.
			var intercept = startPoint.Y - (slop * startPoint.X);
			var xValue = endPoint.X == startPoint.X ? startPoint.X : (yCursorRaw.Value - intercept) / slop;
			var xInterpolated1 = EvaluateXResult(
				reductionParameters.UnflaggedPoints,
				reductionParameters.AllDataPoints.First(), xValue);

			WriteToOutputDebugIfEnabled(
			  reductionParameters.AllDataPoints,
			  reductionParameters.UsedPoints,
			  reductionParameters.UnusedPoints,
			  new XYDataPoint(0, xInterpolated1, yCursorRaw.Value, true, false),
			  reductionKindText,
			  indexOfLargestYLessThanYCursor);

			WriteReductionMessage(reductionKindText, yCursorRaw.Value, xInterpolated1);

			_ = CurrentLog.Write($"The cursor Y {yCursorRaw.Value} falls between the data points ({startPoint.X}, {startPoint.Y}) and "
					+ $"({endPoint.X}, {endPoint.Y}), " + $"the interpolated X = {xInterpolated1}", CalculationLogLevel.Detailed);
			return xInterpolated1;
		}

		/// <summary>
		/// Returns null and logs the evaluator's message when evaluation reports an error. Example:
		/// cursor 10 with RelativeFromFirstMeasured and a first point Y of 3 gives 13. Absolute,
		/// and any other mode, returns the evaluated value unchanged.
		/// </summary>
		private double? EvaluateYCursorRaw(IReadOnlyList<XYDataPoint> computedDataPoints, XYDataPoint point)
		{
			var cursorExpression = TransformSettings.Cursor;
			var cursorErrorMessage = GetEvaluator().TryEvaluateInCurrentCulture(cursorExpression, out var result);

			if (!string.IsNullOrEmpty(cursorErrorMessage))
			{
				_ = CurrentLog.Write(@"Unable to evaluate Cursor expression " + cursorExpression + ". " + cursorErrorMessage, CalculationLogLevel.Summary);
				return null;
			}

			switch (CursorType)
			{
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.RelativeFromFirstMeasured:
					_ = CurrentLog.Write(string.Format("Cursor = {0}, Offset = {1}, Y = {2}", result, point.Y, result + point.Y), CalculationLogLevel.Detailed);
					return result + point.Y;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.RelativeFromFirstInRange:
					_ = CurrentLog.Write(string.Format("Cursor = {0}, Offset = {1}, Y = {2}", result, computedDataPoints.First().Y, result + computedDataPoints.First().Y), CalculationLogLevel.Detailed);
					return result + computedDataPoints.First().Y;

				default:
					return result;
			}
		}

		/// <summary>
		/// Unlike the cursor, which adds its offset, the result subtracts the reference X. Example:
		/// a raw X of 7.5 with RelativeFromFirstInRange and a first in-range X of 2 returns 5.5.
		/// </summary>
		private double EvaluateXResult(IReadOnlyList<XYDataPoint> computedDataPoints, XYDataPoint point, double resultRaw)
		{
			switch (ResultIs)
			{
				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.RelativeFromFirstMeasured:
					_ = CurrentLog.Write(string.Format("Result = {0}, Offset = {1}, X = {2}", resultRaw, point.X, resultRaw - point.X), CalculationLogLevel.Detailed);
					return resultRaw - point.X;

				case MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.RelativeFromFirstInRange:
					_ = CurrentLog.Write(string.Format("Result = {0}, Offset = {1}, X = {2}", resultRaw, computedDataPoints.First().X, resultRaw - computedDataPoints.First().X), CalculationLogLevel.Detailed);
					return resultRaw - computedDataPoints.First().X;

				default:
					return resultRaw;
			}
		}

		/// <summary>
		/// Rejects a null or empty cursor expression. Otherwise it fixes both modes for later
		/// calculations.
		/// </summary>
		protected override bool ValidateSettingsCore(out string configurationErrorMessage)
		{
			configurationErrorMessage = null;

			if (string.IsNullOrEmpty(TransformSettings.Cursor))
			{
				configurationErrorMessage = "Cursor settings required";
				return false;
			}

			CursorType = GetCursorTypeOrDefault();
			ResultIs = GetResultIsOfDefault();

			return true;
		}

		/// <summary>
		/// When the setting is not specified, Absolute is used and no offset is applied.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType GetCursorTypeOrDefault() => TransformSettings.CursorTypeSpecified ? TransformSettings.CursorType : MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.Absolute;

		/// <summary>
		/// This follows the same rule as the cursor type: an unspecified value means Absolute.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs GetResultIsOfDefault() => TransformSettings.ResultIsSpecified ? TransformSettings.ResultIs : MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.Absolute;

		/// <summary>
		/// A null result produces the "does not cross" text. A value is formatted with the X axis
		/// units in the output culture.
		/// </summary>
		private void WriteReductionMessage(string whatExactlyIsReduction, double yValue, double? xResult) => AddTextContent(whatExactlyIsReduction, xResult.HasValue
			? "Plot crosses y = " + FormatValueAsDefault(yValue, YAxisUnits) + " at " + FormatValueAsOutputMatrix(xResult.Value, XAxisUnits, CultureHolder.Culture)
			: "Plot does not cross y = " + FormatValueAsDefault(yValue, YAxisUnits));

		/// <summary>
		/// Adds the used and unused points as two series, each with its own point type. Cursor
		/// lines are added only when a cursor point is supplied; CalculateArea passes null on its
		/// failure paths. The XMin and XMax extreme series are always added.
		/// </summary>
		private void WriteToOutputDebugIfEnabled(IReadOnlyList<XYDataPoint> allDataPoints, IReadOnlyList<XYDataPoint> reductionPoints, IReadOnlyList<XYDataPoint> dataPoints, XYDataPoint cursor, string reductionKindText, int indexOfLargestYLessThanYCursor)
		{
			var prefix = reductionKindText;
			AddFlaggableSeries(reductionPoints, prefix, PointType.OutputReduction, indexOfLargestYLessThanYCursor, InputMatrix.ZIndex);
			AddFlaggableSeries(dataPoints, prefix, PointType.OutputInputChartDataForReductionFunction, indexOfLargestYLessThanYCursor, InputMatrix.ZIndex);

			if (cursor != null)
			{
				AddMinMaxLines(allDataPoints, cursor, reductionKindText, "Cursor for " + reductionKindText);
			}

			AddExtremeSeries(prefix, XMin, indexOfLargestYLessThanYCursor, true);
			AddExtremeSeries(prefix, XMax, indexOfLargestYLessThanYCursor, false);
		}

		/// <summary>
		/// Builds the analysis control titled "X at Y", with "Position" passed alongside the title.
		/// </summary>
		public override AnalysisControl CreateAnalysisControl(string id) => BuildAnalysisControl(id, "X at Y", "Position", true);

		/// <summary>
		/// The base settings come first, followed by the cursor expression and the two mode labels.
		/// </summary>
		protected override IEnumerable<string> EnumerateTransformSettings()
		{
			foreach (var baseSetting in base.EnumerateTransformSettings())
			{
				yield return baseSetting;
			}

			yield return $"Cursor: {FormatSettingStringValue(TransformSettings.Cursor)}";
			yield return $"Cursor Type: {GetCursorTypeAsString()}";
			yield return $"Result is: {GetResultIsAsString()}";
		}

		/// <summary>
		/// The two relative modes get spaced labels. Absolute, and any other value, falls back to
		/// the enum name.
		/// </summary>
		private string GetCursorTypeAsString() => CursorType switch
		{
			MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.RelativeFromFirstMeasured => "Relative From First Measured",
			MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYCursorType.RelativeFromFirstInRange => "Relative From First In Range",
			_ => CursorType.ToString(),
		};

		private string GetResultIsAsString() => ResultIs switch
		{
			MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.RelativeFromFirstMeasured => "Relative From First Measured",
			MatrixTransformAnalysisTransformsTransformSettingsXYReductionXAtYResultIs.RelativeFromFirstInRange => "Relative From First In Range",
			_ => ResultIs.ToString(),
		};
		#endregion
	}
}
