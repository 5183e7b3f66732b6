/*
 * Applies baseline correction to each output position's XY points. Depending on
 * TransformSettings.Method, it either subtracts one background average from every point or
 * rescales the points to 0–100 between the average of the lowest and the average of the highest
 * values. ApplyReduction drops unused and flagged points and sends the rest down the chosen path.
 * Each corrected value is written into the output matrix, and then input, excluded and calculated
 * series are added to the chart. If no background can be computed, the output position is flagged
 * and nothing is charted. Settings validation only checks that parameters are present; range
 * checks against the point count happen per position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    /// <summary>
    /// Baseline Correction
    /// </summary>
    internal sealed class BaselineCorrectionTransform : XYPositionTransformBase2<MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrection>
    {
		public BaselineCorrectionTransform(Transform transform, ITransformContext context) : base(transform, context)
		{
		}

		protected override void ApplyReduction(IMatrix<double> output, int outputDataPointIndex, IReadOnlyList<XYDataPoint> dataPointsToCorrect)
		{
			// Only points that are both used and unflagged feed the background averages and
			// receive corrected values; flagged points are neither averaged nor written to the
			// output.
			var availableDataPoints = dataPointsToCorrect.Where(x => x.IsUsed && !x.IsFlagged).ToArray();
			var positionalId = LayoutDetails.GetPositionId(outputDataPointIndex);

			List<XYDataPoint> xyDataPoints = null;
			// A Method value not listed here leaves xyDataPoints null, so the check below returns
			// without writing or charting anything.
			switch (TransformSettings.Method) {
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2:
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest:
					// Both averaging methods share this path; CalculateBackgroundValue switches on
					// Method again to choose how the background is averaged.
					if (!this.CalculateSubtractBackgroundMethod(availableDataPoints, positionalId, output,
							outputDataPointIndex, out xyDataPoints)) {
						return;
					}
					break;
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.ProportionalN1LowestAndN2Highest:
					if (!this.CalculateProportionalN1LowestN2HighestMethod(availableDataPoints, positionalId, output,
							outputDataPointIndex, out xyDataPoints)) {
						return;
					}
					break;
			}

			if (xyDataPoints == null || xyDataPoints.Count <= 0) {
				return;
			}

			// These split on IsUsed alone, so used but flagged points still appear in the input
			// series even though they have no calculated counterpart.
			var usedDataPoints = dataPointsToCorrect.Where(x => x.IsUsed).ToArray();
			var unusedDataPoints = dataPointsToCorrect.Where(x => !x.IsUsed).ToArray();

			this.AddPointsToGraph(usedDataPoints, xyDataPoints, unusedDataPoints, positionalId, outputDataPointIndex);
		}

		/// <summary>
		/// Maps the low average to 0 and the high average to 100 linearly, clamping outside that
		/// band. For example, with low 10 and high 60: Y=35 gives (35-10)/50*100 = 50, Y=70 gives
		/// 120 clamped to 100, and Y=5 gives -10 clamped to 0.
		/// </summary>
		private bool CalculateProportionalN1LowestN2HighestMethod(IReadOnlyList<XYDataPoint> availableDataPoints, 
				string positionalId, IMatrix<double> output, int outputDataPointIndex, out List<XYDataPoint> xyDataPoints)
		{
			var averageOfNCalculated = this.CalculateAverageOfN1LowestAndN2HighestPoints(availableDataPoints, positionalId, out var lowAverage, out var highAverage);

			xyDataPoints = new List<XYDataPoint>();

			// On failure the whole output position is flagged and no point is written, so a
			// partially corrected position cannot occur.
			if (!averageOfNCalculated) {
				CurrentLog.Write("Output matrix position point is flagged", CalculationLogLevel.Detailed);
				output[outputDataPointIndex].IsFlagged = true;
				return false;
			}

			CurrentLog.Write(string.Format("Lower background value = {0}, Highest = {1}", lowAverage, highAverage), CalculationLogLevel.Detailed);

			// This divisor is strictly positive. The mean of the N2 highest values is never below
			// the mean of the N1 lowest, and equal means are rejected before this point, so the
			// division cannot be by zero.
			var largestGreyValue = highAverage - lowAverage;

			foreach (var dataPoint in availableDataPoints) {
				var outputValue = (dataPoint.Y - lowAverage) / largestGreyValue * 100;
				if (outputValue < 0) {
					outputValue = 0;
				}
				if (outputValue > 100) {
					outputValue = 100;
				}

				xyDataPoints.Add(new XYDataPoint(dataPoint.Index, dataPoint.X, outputValue, true));
				// The matrix slot is the point's Index minus one, so a point with Index 1 is
				// written to slot 0.
				output.UpdatePointInKineticPosition(outputDataPointIndex, dataPoint.Index - 1, dataPoint.X, outputValue);

				CurrentLog.Write(string.Format("Input point {0} value '{1}', calculated {2}", dataPoint.Index, dataPoint.Y, outputValue), CalculationLogLevel.Detailed);
			}
			return true;
		}

		/// <summary>
		/// Unlike the proportional method, results are not clamped and may be negative. For
		/// example, with a background of 12, Y=20 gives 8 and Y=5 gives -7.
		/// </summary>
		private bool CalculateSubtractBackgroundMethod(IReadOnlyList<XYDataPoint> availableDataPoints, 
				string positionalId, IMatrix<double> output, int outputDataPointIndex, out List<XYDataPoint> xyDataPoints)
        {
			var averageOfBackgroundCalculated = this.CalculateBackgroundValue(availableDataPoints, positionalId, out var average);

			xyDataPoints = new List<XYDataPoint>();

			if (!averageOfBackgroundCalculated) {
				CurrentLog.Write("Output matrix position point is flagged", CalculationLogLevel.Detailed);
				output[outputDataPointIndex].IsFlagged = true;
				return false;
			}

			CurrentLog.Write(string.Format("Background value: {0}", average), CalculationLogLevel.Detailed);

			foreach (var dataPoint in availableDataPoints) {
				var outputValue = dataPoint.Y - average;

				xyDataPoints.Add(new XYDataPoint(dataPoint.Index, dataPoint.X, outputValue, true));

				output.UpdatePointInKineticPosition(outputDataPointIndex, dataPoint.Index - 1, dataPoint.X, outputValue);

				CurrentLog.Write(string.Format("Input point {0} with value '{1}', calculated {2} - {3} = {4}", dataPoint.Index, dataPoint.Y, dataPoint.Y, average, outputValue), CalculationLogLevel.Detailed);
			}
			return true;
		}

		#region Calculate backgrounds

		/// <summary>
		/// Calculate background value for the selected method. Returns true if value is calculated, otherwise false.
		/// </summary>
		/// <param name="background">Background value</param>
		private bool CalculateBackgroundValue(IReadOnlyList<XYDataPoint> dataPoints, string outputPositionId, out double background)
		{
			// Any other Method falls through to NaN and false, which makes the caller flag the
			// position.
			switch (TransformSettings.Method) {
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2:
					return CalculateBackgroundValueAverageBetweenX1AndX2(dataPoints, outputPositionId, out background);
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest:
					return CalculateSubstractAverageOfNLowestMethod(dataPoints, outputPositionId, out background);
			}
			background = double.NaN;
			return false;
		}

		/// <summary>
		/// Calculate background values. Returns true if values are calculated, otherwise false.
		/// </summary>
		private bool CalculateAverageOfN1LowestAndN2HighestPoints(IReadOnlyList<XYDataPoint> dataPoints, string outputPositionId, out double lowAverage, out double highAverage)
		{
			lowAverage = double.NaN;
			highAverage = double.NaN;

			if (!TransformSettings.N1Specified || !TransformSettings.N2Specified) {
				CurrentLog.Write("Proportional N1 Lowest And N2 Highest method requires N1 and N2 value to be specified", CalculationLogLevel.Detailed);
				return false;
			}
			int lowestCount = TransformSettings.N1;
			int highestCount = TransformSettings.N2;

			// Take would quietly return fewer points than asked for, so N1 or N2 above the count
			// of usable points is rejected rather than averaged over fewer points, and a value
			// below 1 leaves nothing to average.
			if (lowestCount <= 0 || highestCount <= 0 || lowestCount > dataPoints.Count || highestCount > dataPoints.Count) {
				CurrentLog.Write("N1 or N2 value is bigger than non flagged position data points", CalculationLogLevel.Detailed);
				return false;
			}

			// OrderBy and OrderByDescending are stable, so tied Y values keep their input order
			// when Take cuts them. For example, with Y values 3, 8, 1, 9, 5 and N1=N2=2, the
			// lowest are 1 and 3 (average 2) and the highest are 9 and 8 (average 8.5).
			lowAverage = dataPoints.OrderBy(x => x.Y).Take(lowestCount).Average(y => y.Y);
			highAverage = dataPoints.OrderByDescending(x => x.Y).Take(highestCount).Average(y => y.Y);

			// Equal averages occur, for instance, when every available Y is the same. Letting them
			// through would make the scaling divide by zero.
			if (lowAverage == highAverage) {
				CurrentLog.Write("Average of the lowest values is equal to the average of the highest values", CalculationLogLevel.Detailed);
				return false;
			}

			AddTextContent(outputPositionId, string.Format("All points scaled between average of {0} lowest points = {1} and average of {2} highest points = {3}", lowestCount, lowAverage, highestCount, highAverage));
			return true;
		}

		/// <summary>
		/// Calculate background values. Returns true if values are calculated, otherwise false.
		/// </summary>
		/// <param name="background">Background value</param>
		private bool CalculateBackgroundValueAverageBetweenX1AndX2(IReadOnlyList<XYDataPoint> dataPoints, string outputPositionId, out double background)
		{
			background = double.NaN;

			if (!TransformSettings.XIndex1Specified || !TransformSettings.XIndex2Specified) {
				CurrentLog.Write("Average Between X1 And X2 method requires XIndex1 and XIndex2 values to be specified", CalculationLogLevel.Detailed);
				return false;
			}

			// XIndex1 and XIndex2 are compared with each point's Index, not with its X value.
			var x1 = TransformSettings.XIndex1;
			var x2 = TransformSettings.XIndex2;

			//Swap values if X1 > X2
			if (x1 > x2) {
				// Swaps without a temporary by using a sum and differences. With x1=7 and x2=3: x1
				// becomes 10, x2 becomes 10-3=7, then x1 becomes 10-7=3.
				x1 += x2;
				x2 = x1 - x2;
				x1 -= x2;
			}

            // The range is inclusive on both ends and drawn only from available points, so flagged
            // points inside it are left out of the average. If x1 equals x2, at most the point
            // with that single index is used.
            List<XYDataPoint> points = dataPoints.Where(x => x.Index >= x1 && x.Index <= x2).ToList();

			if (points.Count == 0) {
				CurrentLog.Write("There are no points between X1 and X2", CalculationLogLevel.Detailed);
				return false;
			}

			background = points.Average(x => x.Y);

			AddTextContent(outputPositionId, string.Format("All points corrected by average of {0} points({1} - {2}) = {3}", points.Count, x1, x2, background));
			return true;
		}

		/// <summary>
		/// Calculate background values. Returns true if values are calculated, otherwise false.
		/// </summary>
		/// <param name="background">Background value</param>
		private bool CalculateSubstractAverageOfNLowestMethod(IReadOnlyList<XYDataPoint> dataPoints, string outputPositionId, out double background)
		{
			background = double.NaN;
			if (!TransformSettings.NSpecified) {
				CurrentLog.Write("Average Of N Lowest method requires N value to be specified", CalculationLogLevel.Detailed);
				return false;
			}
			var averageOfN = TransformSettings.N;
			// Rejects N larger than the usable point count for the same reason, because Take would
			// silently return fewer points; N below 1 would leave nothing to average.
			if (averageOfN <= 0 || averageOfN > dataPoints.Count) {
				CurrentLog.Write("N value is bigger than non flagged position data points", CalculationLogLevel.Detailed);
				return false;
			}

			// Averages the N smallest Y values. For example, with Y values 4, 2, 9, 6 and N=2, the
			// background is (2+4)/2 = 3.
			background = dataPoints.OrderBy(x => x.Y).Take(averageOfN).Average(y => y.Y);

			AddTextContent(outputPositionId, string.Format("All points corrected by average of {0} lowest points = {1}", 
					averageOfN, background));
			return true;
		}

		#endregion Calculate backgrounds

		/// <summary>
		/// Only checks that each method's parameters are present; error is never set. Bounds on N,
		/// N1 and N2 are checked per position later, and methods not listed are accepted.
		/// </summary>
		protected override bool ValidateSettingsCore(out string error)
        {
            error = null;
			switch (TransformSettings.Method) {
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageBetweenX1AndX2:
					return TransformSettings.XIndex1Specified && TransformSettings.XIndex2Specified;
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.AverageOfNLowest:
					return TransformSettings.NSpecified;
				case MatrixTransformAnalysisTransformsTransformSettingsXYBaselineCorrectionMethod.ProportionalN1LowestAndN2Highest:
					return TransformSettings.N1Specified && TransformSettings.N2Specified;
			}
			return true;
        }

        /// <summary>
        /// Draws three series for one position: the input points from the input matrix's Z index,
        /// the unused points as excluded, and the corrected points from the output matrix's Z
        /// index. Each series is labelled with an annotation anchored on its first point, and
        /// extreme series at XMin and XMax are added last.
        /// </summary>
        private void AddPointsToGraph(IReadOnlyList<XYDataPoint> inputDataPoints, IReadOnlyList<XYDataPoint> calculatedDataPoints, IReadOnlyList<XYDataPoint> excludedDataPoints, string outputPositionId, int outputDataPointIndex)
        {
            //Input data points
            AddFlaggableSeries(inputDataPoints, outputPositionId, PointType.Input, outputDataPointIndex, InputMatrix.ZIndex);
            AddAnnotation(inputDataPoints.FirstOrDefault(), outputPositionId, "Input", PointType.Input);

            //Excluded data points
            AddFlaggableSeries(excludedDataPoints, outputPositionId, PointType.CalculationApplied, outputDataPointIndex, InputMatrix.ZIndex);
            AddAnnotation(excludedDataPoints.FirstOrDefault(), outputPositionId, excludedLabel, PointType.CalculationApplied);

            //Calculated data points
            AddFlaggableSeries(calculatedDataPoints, outputPositionId, PointType.Calculated, outputDataPointIndex, OutputMatrix.ZIndex);
            AddAnnotation(calculatedDataPoints.FirstOrDefault(), outputPositionId, "Calculated", PointType.Calculated);

            // The boolean tells AddExtremeSeries whether the value passed is the minimum (true) or
            // the maximum (false).
            AddExtremeSeries(outputPositionId, this.XMin, outputDataPointIndex, true);
            AddExtremeSeries(outputPositionId, this.XMax, outputDataPointIndex, false);
        }

        public override AnalysisControl CreateAnalysisControl(string id)
        {
			// Creates the analysis control for this transform with the title "Baseline Correction"
			// and the label "Position".
			return BuildAnalysisControl(id, "Baseline Correction", "Position", true);
		}
    }
}
