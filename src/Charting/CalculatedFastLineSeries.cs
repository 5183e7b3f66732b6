/*
 * Draws a fitted curve instead of stored data: each draw pass empties the data series, refills it
 * by sampling a four- or five-parameter logistic or linear formula across the X axis visible
 * range, then lets the base line series render those points. Samples are evenly spaced in X on a
 * linear X axis and in log10(X) on a logarithmic one. On a logarithmic Y axis, the inverse formula
 * adds the points where the curve meets the Y visible limits. CalculatedType and the parameters
 * must be set before drawing, or sampling throws NotImplementedException.
 */
using System;
using System.Linq;
using NormeRex.Data.Xml;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LogarithmicAxis;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using SciChart.Drawing.Common;

namespace Charting { internal class AnalysisSeries : FastLineRenderableSeries {

	#region Fields

	private const String kAlgorithm_4PL = "4PL";
	private const String kAlgorithm_5PL = "5PL";
	private const String kAlgorithm_Linear = "Linear Regression";

	/// <summary>
	/// Number of steps across the visible range; the logarithmic path divides by resolution - 1
	/// instead.
	/// </summary>
	private Double resolution = 500;

	/// <summary>
	/// For the linear type, Factor is the slope and Inflection the intercept; Bottom, Top and Slope
	/// are used only by the logistic types.
	/// </summary>
	private Double bottom, slope, inflection, top, factor;

	private String calculatedType;

	private ChartTypeDataSeriesErrorBars[] errorBarPoints;

	#endregion

	#region Properties

	public Double Bottom { get => bottom; set => bottom = value; }
	public Double Slope { get => slope; set => slope = value; }
	public Double Inflection { get => inflection; set => inflection = value; }
	public Double Top { get => top; set => top = value; }
	public Double Factor { get => factor; set => factor = value; }

	public String CalculatedType { get => calculatedType; set => calculatedType = value; }

	public ChartTypeDataSeriesErrorBars[] ErrorBarPoints { get => errorBarPoints; set => errorBarPoints = value; }

	#endregion

	protected override void InternalDraw(IRenderContext2D renderContext, IRenderPassData renderPassData) {
		if (!IsVisible) {
			renderContext.Clear();
			return;
		}

		// Points are regenerated on every pass, so without clearing they would pile up across
		// redraws.
		DataSeries.Clear();

		if (XAxis as LogarithmicNumericAxis != null) {
			LogarithmicFunction();
		}
		else {
			LinearFunction();
		}

		base.InternalDraw(renderContext, renderPassData);

		if (ErrorBarPoints != null) {
			ErrorBarRenderer.Draw(renderContext, ErrorBarPoints, XAxis, YAxis, Stroke);
		}
	}

	#region Private

	private void LinearFunction() {
		if (!(DataSeries is XyDataSeries<Double, Double> xyDataSeries)) return;

		IRange visibleRange = XAxis.VisibleRange;
		// With range 0..10 and resolution 500, the step is 0.01998, giving 501 points with the
		// last at 9.99, just short of the maximum.
		Double increment = (visibleRange.Diff.ToDouble() * 0.999) / resolution;
		Double value = visibleRange.Min.ToDouble();

		while (value <= visibleRange.Max.ToDouble()) {
			xyDataSeries?.Append(value, GetValueAt(value));
			value += increment;
		}

		AppendLastYValueToXAxisVisibleRangeThreshold(xyDataSeries);

	}

	/// <summary>
	/// Only acts on a logarithmic Y axis. NaN or infinite X values from the inverse fail the range
	/// checks, so nothing is inserted for them.
	/// </summary>
	private void AppendLastYValueToXAxisVisibleRangeThreshold(XyDataSeries<Double, Double> dataSeries) {
		if (YAxis as LogarithmicNumericAxis != null) {
			Double minYValueFromMinXVisibleRangeThreshold = GetXValueFromYValue(YAxis.VisibleRange.Min.ToDouble());

			if (minYValueFromMinXVisibleRangeThreshold >= XAxis.VisibleRange.Min.ToDouble()) {
				if (minYValueFromMinXVisibleRangeThreshold <= XAxis.VisibleRange.Max.ToDouble()) {
					// The crossing point goes before the first sample whose X is not smaller,
					// keeping X values ascending.
					int insertionIndex = dataSeries.XValues.IndexOf(dataSeries.XValues.FirstOrDefault(v => v >= minYValueFromMinXVisibleRangeThreshold));
					if (insertionIndex >= 0) {
						dataSeries.Insert(insertionIndex, minYValueFromMinXVisibleRangeThreshold, YAxis.VisibleRange.Min.ToDouble());
					}
				}
			}

			Double maxYValueFromMinXVisibleRangeThreshold = GetXValueFromYValue(YAxis.VisibleRange.Max.ToDouble());

			if (maxYValueFromMinXVisibleRangeThreshold >= XAxis.VisibleRange.Min.ToDouble()) {
				if (maxYValueFromMinXVisibleRangeThreshold <= XAxis.VisibleRange.Max.ToDouble()) {
					int insertionIndex = dataSeries.XValues.IndexOf(dataSeries.XValues.FirstOrDefault(v => v >= maxYValueFromMinXVisibleRangeThreshold));
					if (insertionIndex >= 0) {
						dataSeries.Insert(insertionIndex, maxYValueFromMinXVisibleRangeThreshold, YAxis.VisibleRange.Max.ToDouble());
					}
				}
			}
		}
	}

	private void LogarithmicFunction() {
		if (!(DataSeries is XyDataSeries<Double, Double> xyDataSeries)) return;

		IRange visibleRange = XAxis.VisibleRange;

		// A non-positive bound is treated as log 0, that is X = 1. For range 1..1000 the logs are
		// 0..3, stepped by 3/499.
		Double logVisibleRangeMinX =
			visibleRange.Min.ToDouble() > 0 ? Math.Log10(visibleRange.Min.ToDouble()) : 0;
		Double logVisibleRangeMaxX =
			visibleRange.Max.ToDouble() > 0 ? Math.Log10(visibleRange.Max.ToDouble()) : 0;
		Double logVisibleRangeIncrement =
			(logVisibleRangeMaxX - logVisibleRangeMinX) / (resolution - 1);

		Double logXAxisValue = logVisibleRangeMinX;
		Double xAxisValue = Double.NaN;
		Double yAxisValue = Double.NaN;

		while (logXAxisValue <= logVisibleRangeMaxX) {
			xAxisValue = Math.Pow(10, logXAxisValue);
			yAxisValue = GetValueAt(xAxisValue);

			xyDataSeries?.Append(xAxisValue, yAxisValue);

			logXAxisValue += logVisibleRangeIncrement;
		}

		// Repeated adding of the step can stop the loop just below the maximum. The
		// invariant-culture strings detect that, and the exact maximum is then added if its Y is
		// inside the Y visible range.
		String xAxisMax = xAxisValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
		Double actualVisibleRangeMaxX = visibleRange.Max.ToDouble();

		if (xAxisMax != actualVisibleRangeMaxX.ToString(System.Globalization.CultureInfo.InvariantCulture)) {
			yAxisValue = GetValueAt(visibleRange.Max.ToDouble());
			if (yAxisValue >= YAxis.VisibleRange.Min.ToDouble()) {
				if (yAxisValue <= YAxis.VisibleRange.Max.ToDouble()) {
					xyDataSeries?.Append(visibleRange.Max.ToDouble(), yAxisValue);
				}
			}
		}

		AppendLastYValueToXAxisVisibleRangeThreshold(xyDataSeries);
	}

	private Double GetValueAt(Double xAxisValue) {
		Double result = Double.NaN;

		switch (CalculatedType) {
			case kAlgorithm_4PL:
				// With Bottom 0, Top 100, Inflection 10 and Slope 1, x = 10 gives 100 - 100/2 =
				// 50, the midpoint.
				result = Top + (this.Bottom - Top) / (1 + Math.Pow(xAxisValue / this.Inflection, this.Slope));
				break;
			case kAlgorithm_5PL:
				// A Factor of 1 reduces this to the 4PL formula.
				result = Top + (this.Bottom - Top) / Math.Pow(1 + Math.Pow(xAxisValue / this.Inflection, this.Slope), this.Factor);
				break;
			case kAlgorithm_Linear:
				result = (Factor * xAxisValue) + Inflection;
				break;
			default:
				throw new NotImplementedException(CalculatedType + " calculated series type is not currently supported.");
		}
		return result;
	}

	private Double GetXValueFromYValue(Double yAxisValue) {
		Double result = Double.NaN;

		switch (CalculatedType) {
			case kAlgorithm_4PL:
				// Inverse of 4PL: y = 50 with the parameters above gives (−100/−50 − 1)^1 × 10 =
				// 10. A y equal to Top divides by zero, and a negative base with a fractional
				// exponent gives NaN.
				result = Inflection * Math.Pow(((this.Bottom - Top) / (yAxisValue - Top)) - 1, 1 / this.Slope);
				break;
			case kAlgorithm_5PL:
				result = Inflection * Math.Pow(Math.Pow((this.Bottom - Top) / (yAxisValue - Top), 1 / this.Factor) - 1, 1 / this.Slope);
				break;
			case kAlgorithm_Linear:
				// A Factor of 0 gives an infinite or NaN result, which the range checks in the
				// caller reject.
				result = (yAxisValue - Inflection) / Factor;
				break;
			default:
				throw new NotImplementedException(CalculatedType + " calculated series type is not currently supported.");
		}
		return result;
	}

	#endregion

}
}
