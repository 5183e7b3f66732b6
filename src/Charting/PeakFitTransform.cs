/*
 * Fits a curve to a partition's unflagged XY points and reduces it to one number: the X or the Y
 * of the fitted curve's maximum or minimum inside the XMin/XMax range. ValidateSettingsCore must
 * succeed first, because it stores the increment, peak kind and result choice that the other
 * methods read. CalculateArea fits the curve, then FindPeakPoint steps X across the range and
 * calls PredictAndTrackPeak to find the extreme and to collect the fitted series for plotting.
 * AddPeakResultContent then adds the chart series, annotation, text and range lines; a failed fit
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits.Data;
using static NormeRex.CurveFits.Data.LogTransform;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;

namespace Charting
{
	internal sealed class PeakFitTransform : XYReductionTransform2<TransformSettingsXYReductionPeakFit>
	{
		/// <summary>
		/// Distance between predicted X values; after ValidateSettingsCore succeeds it is above
		/// zero, so the stepping loop always advances.
		/// </summary>
		private double interpolationIncrement;

		/// <summary>
		/// Chooses whether the largest or the smallest predicted Y is sought.
		/// </summary>
		private ReductionPeaks reductionPeaks;

		/// <summary>
		/// Chooses whether the reported number is the peak's X or its Y.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult reductionPeakResult;

		private double InterpolationIncrement
		{
			get
			{
				return this.interpolationIncrement;
			}
			set
			{
				this.interpolationIncrement = value;
			}
		}

		private ReductionPeaks ReductionPeaks
		{
			get
			{
				return this.reductionPeaks;
			}
			set
			{
				this.reductionPeaks = value;
			}
		}

		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult ReductionPeakResult
		{
			get
			{
				return this.reductionPeakResult;
			}
			set
			{
				this.reductionPeakResult = value;
			}
		}

		public PeakFitTransform(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
		{
		}

		/// <summary>
		/// Returns null when fitting fails, so no result content is added for that partition;
		/// otherwise returns the peak's X or Y as chosen by ReductionPeakResult.
		/// </summary>
		protected override double? CalculateArea(DataPointPartition partition, string position)
		{
			int positionNumber = this.GetPositionNumber(position);
			ITransformCurveFit curveFit;
			double? result;
			if (!this.TryFitCurve(partition, out curveFit))
			{
				result = null;
			}
			else
			{
				XYDataPoint peakPoint = this.FindPeakPoint(partition, position, curveFit, positionNumber);
				double value = this.GetResultValue(peakPoint);
				this.CurrentLog.Write(string.Format("Peak Point ({0}) found at ({1}, {2}) result = {3}", new object[]
				{
					this.ReductionPeaks,
					peakPoint.X,
					peakPoint.Y,
					value
				}), CalculationLogLevel.Detailed);
				this.AddPeakResultContent(partition, position, positionNumber, peakPoint, value);
				result = new double?(value);
			}
			return result;
		}

		/// <summary>
		/// Both a thrown exception and an unsuccessful fit result are logged at Summary level and
		/// return false; only a successful fit has its data logged.
		/// </summary>
		private bool TryFitCurve(DataPointPartition partition, out ITransformCurveFit curveFit)
		{
			curveFit = this.CreateCurveFit(partition.UnflaggedPoints);
			try
			{
				curveFit.Fit(LogType.None, LogType.None);
			}
			catch (Exception ex)
			{
				this.CurrentLog.Write(ex.Message, CalculationLogLevel.Summary);
				return false;
			}
			if (curveFit.FittedResult.IsSuccess)
			{
				this.CurrentLog.Write("Fit is successful", CalculationLogLevel.Detailed);
				CurveFitHelper.LogFitData(this.CurrentLog, curveFit.FittedResult);
			}
			else
			{
				this.CurrentLog.Write(curveFit.FittedResult.ErrorMessage, CalculationLogLevel.Summary);
				return false;
			}
			return true;
		}

		private XYDataPoint FindPeakPoint(DataPointPartition partition, string position, ITransformCurveFit curveFit, int positionNumber)
		{
			// Min and Max throw if the partition has no unflagged points.
			double dataMinX = partition.UnflaggedPoints.Min(point => point.X);
			double dataMaxX = partition.UnflaggedPoints.Max(point => point.X);
			// The range is clipped to the data: a limit applies only if it lies inside the data's
			// X span, e.g. data X 0..10 with XMin 2 and XMax 20 gives a range of 2..10.
			double maxX = (XMax.HasValue && XMax.Value < dataMaxX) ? XMax.Value : dataMaxX;
			double minX = (XMin.HasValue && XMin.Value > dataMinX) ? XMin.Value : dataMinX;
			bool findMaximum = this.ReductionPeaks == ReductionPeaks.Max;
			double peakX = 0.0;
			// Starting at the opposite extreme lets the first successful prediction replace it; if
			// no prediction succeeds, the peak stays at (0, MinValue) or (0, MaxValue).
			double peakY = findMaximum ? double.MinValue : double.MaxValue;
			List<XYDataPoint> fitPoints = new List<XYDataPoint>();
			int index = 1;
			double x = minX;
			// X grows by repeated addition, so it drifts in floating point, e.g. 0 plus 0.1 three
			// times is 0.30000000000000004, not 0.3, and the exact maxX or a data X can be missed.
			while (x <= maxX)
			{
				double y = this.PredictAndTrackPeak(curveFit, x, findMaximum, ref peakX, ref peakY);
				// Without PlotIncrements only steps that land exactly on a data X with a valid Y
				// are plotted; with it every step is plotted, NaN included, though every step
				// still takes part in the peak search.
				if (!base.TransformSettings.PlotIncrements)
				{
					if (!double.IsNaN(y) && partition.UnflaggedPoints.Any(point => point.X == x))
					{
						fitPoints.Add(new XYDataPoint(index, x, y, true, false));
						index++;
					}
				}
				else
				{
					fitPoints.Add(new XYDataPoint(index, x, y, true, false));
					index++;
				}
				x += this.InterpolationIncrement;
			}
			if (!base.TransformSettings.PlotIncrements)
			{
				// Data X values within the search range that the stepping never hit exactly are
				// predicted here; they also take part in the peak search, so the peak can come from
				// a data X as well as from a step.
				XYDataPoint[] missingPoints = partition.UnflaggedPoints
					.Where(point => point.X >= minX && point.X <= maxX && !fitPoints.Any(fitPoint => fitPoint.X == point.X))
					.ToArray();
				if (missingPoints.Any())
				{
					for (int i = 0; i < missingPoints.Length; i++)
					{
						XYDataPoint missingPoint = missingPoints[i];
						double y = this.PredictAndTrackPeak(curveFit, missingPoint.X, findMaximum, ref peakX, ref peakY);
						if (!double.IsNaN(y))
						{
							fitPoints.Add(new XYDataPoint(index, missingPoint.X, y, true, false));
							index++;
						}
					}
				}
			}
			// The peak carries index 0 and is added to the plotted series; sorting by X puts it in
			// order among the fitted points.
			XYDataPoint peakPoint = new XYDataPoint(0, peakX, peakY, true, false);
			fitPoints.Add(peakPoint);
			if (fitPoints.Count > 0)
			{
				this.AddFlaggableSeries(fitPoints.OrderBy(point => point.X).ToList(), position, PointType.Fitted, positionNumber, base.OutputMatrix.ZIndex);
			}
			return peakPoint;
		}

		private ITransformCurveFit CreateCurveFit(IEnumerable<XYDataPoint> points)
		{
			string fitBaseQualifiedName = FitHelper.GetFitBaseQualifiedName(base.TransformSettings.FitMethod);
			CurveFitData curveFitData = new CurveFitData(points.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y)));
			return base.TransformContext.TransformCurveFitFactory.Create(curveFitData, fitBaseQualifiedName, null, TextValueHolder.TextValue);
		}

		/// <summary>
		/// Only the X setting reports the peak's X; any other setting reports its Y.
		/// </summary>
		private double GetResultValue(XYDataPoint peakPoint)
		{
			double result;
			if (this.ReductionPeakResult != MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult.X)
			{
				result = peakPoint.Y;
			}
			else
			{
				result = peakPoint.X;
			}
			return result;
		}

		/// <summary>
		/// The comparison is strict, so among equal predictions the first X reached stays the peak;
		/// a failed prediction is logged, leaves the peak unchanged and returns NaN.
		/// </summary>
		private double PredictAndTrackPeak(ITransformCurveFit curveFit, double x, bool findMaximum, ref double peakX, ref double peakY)
		{
			PredictResult predictResult = curveFit.CalculateY(x);
			if (predictResult.Success)
			{
				if (findMaximum)
				{
					if (peakY < predictResult.Result)
					{
						peakY = predictResult.Result;
						peakX = x;
					}
				}
				else if (peakY > predictResult.Result)
				{
					peakY = predictResult.Result;
					peakX = x;
				}
			}
			else
			{
				this.CurrentLog.Write(string.Format("Cannot calculate Y from X={0}: {1}", x, predictResult.ErrorMessage), CalculationLogLevel.Summary);
			}
			double result;
			if (!predictResult.Success)
			{
				result = double.NaN;
			}
			else
			{
				result = predictResult.Result;
			}
			return result;
		}

		/// <summary>
		/// Copies the parsed settings into the fields read by CalculateArea; on failure they are
		/// left as they were and the error message explains why.
		/// </summary>
		protected override bool ValidateSettingsCore(out string errorMessage)
		{
			errorMessage = null;
			double increment;
			if (!this.TryGetInterpolationIncrement(out increment, out errorMessage))
			{
				return false;
			}
			this.InterpolationIncrement = increment;
			this.ReductionPeaks = this.GetReductionPeaks();
			this.ReductionPeakResult = this.GetReductionPeakResult();
			return true;
		}

		/// <summary>
		/// A null or empty setting falls back to 0.1. Text is parsed with the current culture, and
		/// zero or negative values are rejected.
		/// </summary>
		private bool TryGetInterpolationIncrement(out double increment, out string errorMessage)
		{
			increment = 0.0;
			errorMessage = null;
			if (!string.IsNullOrEmpty(this.TransformSettings.InterpolationIncrement))
			{
				double value;
				if (!double.TryParse(this.TransformSettings.InterpolationIncrement, out value))
				{
					errorMessage = "Interpolation increment is invalid. Only double or integer values accepted.";
					return false;
				}
				if (value <= 0.0)
				{
					errorMessage = "Interpolation increment should be greater than zero.";
					return false;
				}
				increment = value;
			}
			else
			{
				increment = 0.1;
			}
			return true;
		}

		/// <summary>
		/// An unspecified peak means Max; a specified one is cast from the settings enum to
		/// ReductionPeaks by its underlying value.
		/// </summary>
		private ReductionPeaks GetReductionPeaks()
		{
			ReductionPeaks result;
			if (!base.TransformSettings.PeakSpecified)
			{
				result = ReductionPeaks.Max;
			}
			else
			{
				result = (ReductionPeaks)base.TransformSettings.Peak;
			}
			return result;
		}

		/// <summary>
		/// An unspecified result means the peak's X is reported.
		/// </summary>
		private MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult GetReductionPeakResult()
		{
			MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult result;
			if (!base.TransformSettings.ResultSpecified)
			{
				result = MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult.X;
			}
			else
			{
				result = base.TransformSettings.Result;
			}
			return result;
		}

		/// <summary>
		/// Used and unused input points are plotted at the input matrix's Z index, and the
		/// annotation shows the peak rounded to 6 decimals. The result is formatted in X-axis units
		/// when X is reported and in Y-axis units otherwise.
		/// </summary>
		private void AddPeakResultContent(DataPointPartition partition, string position, int positionNumber, XYDataPoint peakPoint, double result)
		{
			this.AddFlaggableSeries(partition.UsedPoints, position, PointType.Normal, positionNumber, base.InputMatrix.ZIndex);
			this.AddFlaggableSeries(partition.UnusedPoints, position, PointType.Excluded, positionNumber, base.InputMatrix.ZIndex);
			this.AddAnnotation(peakPoint, position, string.Format("Peak Fit ({0},{1})", Math.Round(peakPoint.X, 6), Math.Round(peakPoint.Y, 6)), PointType.Fitted);
			string arg = (this.ReductionPeaks == ReductionPeaks.Max) ? "Maximum" : "Minimum";
			string units = (this.ReductionPeakResult == MatrixTransformAnalysisTransformsTransformSettingsXYReductionPeakFitResult.X) ? XAxisUnits : YAxisUnits;
			this.AddTextContent(position, string.Concat(new string[]
			{
				arg,
				" point is (",
				base.FormatValueAsDefault(peakPoint.X, XAxisUnits),
				CsvFormatter.DetermineListSeparator(System.Globalization.CultureInfo.InvariantCulture),
				" ",
				base.FormatValueAsInputMatrix(peakPoint.Y, YAxisUnits),
				"), result is ",
				base.FormatValueAsOutputMatrix(result, units, CultureHolder.Culture)
			}));
			// Range lines are drawn for both limits: the flag is true for XMin and false for XMax.
			this.AddExtremeSeries(position, XMin, positionNumber, true);
			this.AddExtremeSeries(position, XMax, positionNumber, false);
		}

		/// <summary>
		/// The title names the peak kind, e.g. "Peak Fit (Max)".
		/// </summary>
		public override AnalysisControl CreateAnalysisControl(string id)
		{
			return this.BuildAnalysisControl(id, string.Format("Peak Fit ({0})", this.ReductionPeaks), "Position", true);
		}

		/// <summary>
		/// Lists the base settings first, then this transform's values as they were stored by
		/// ValidateSettingsCore.
		/// </summary>
		protected override IEnumerable<string> EnumerateTransformSettings()
		{
			foreach (string setting in base.EnumerateTransformSettings())
			{
				yield return setting;
			}
			yield return "Fit Method: " + FitHelper.GetFitMethodStringForDisplaying(this.TransformSettings.FitMethod);
			yield return string.Format("Interpolation Increment: {0}", this.InterpolationIncrement);
			yield return string.Format("Peak: {0}", this.ReductionPeaks);
			yield return string.Format("Plot Fit At Increments: {0}", this.TransformSettings.PlotIncrements);
			yield return string.Format("Result: {0}", this.ReductionPeakResult);
		}
	}
}
