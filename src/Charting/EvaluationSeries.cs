/*
 * Wraps one evaluated point of a curve evaluation and lazily builds three views of it: a one-point
 * chart series with a marker, a hidden report line series that links the point to both axes, and a
 * table row showing the result or the error text. The constructor only stores its inputs and sets
 * up the factories, so each view is built on first read of its property and reused after that. The
 * two chart views come back null when the point is flagged as not chartable, while the table row
 * is built in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace Charting
{
	class EvaluationSeries
	{
		private readonly bool canBeAddedToChart;
		private readonly System.Lazy<NormeRex.Data.Xml.ChartTypeDataSeries> chartSeries;
		private readonly System.Lazy<NormeRex.Data.Xml.ReportChartSeries> reportSeries;
		private readonly System.Lazy<NormeRex.Data.Report.EvaluationTableData.Row> tableRow;
		private readonly string colour;
		private readonly NormeRex.Analysis.Core.Helpers.EvaluationPoint point;
		private readonly NormeRex.Data.Xml.CurveEvaluation evaluation;
		private readonly string firstColumn;
		private readonly double result;
		private readonly string error;
		/// <summary>
		/// Only the X and Y minimums are read, as the outer ends of the guide lines built in
		/// GetLinePoints.
		/// </summary>
		private readonly AxisBounds axisBounds;

		public EvaluationSeries(NormeRex.Data.Xml.CurveEvaluation evaluation,
			string firstColumn,
			NormeRex.Analysis.Core.Helpers.EvaluationPoint point,
			AxisBounds axisBounds,
			double result,
			string colour,
			string error,
			bool canBeAddedToChart)
		{
			this.evaluation = evaluation;
			this.firstColumn = firstColumn;
			this.point = point;
			this.axisBounds = axisBounds;
			this.result = result;
			this.colour = colour;
			this.error = error;
			this.canBeAddedToChart = canBeAddedToChart;
			// With the default Lazy mode each factory runs at most once, so repeated reads of a
			// property return the same instance.
			this.chartSeries = new System.Lazy<NormeRex.Data.Xml.ChartTypeDataSeries>(CreateChartSeries);
			this.reportSeries = new System.Lazy<NormeRex.Data.Xml.ReportChartSeries>(CreateReportSeries);
			this.tableRow = new System.Lazy<NormeRex.Data.Report.EvaluationTableData.Row>(CreateTableRow);
		}

		public bool CanBeAddedToChart
		{
			get {
				return this.canBeAddedToChart;
			}
		}

		public NormeRex.Data.Xml.ChartTypeDataSeries ChartSeries
		{
			get {
				return this.chartSeries.Value;
			}
		}

		public NormeRex.Data.Xml.ReportChartSeries ReportSeries
		{
			get {
				return this.reportSeries.Value;
			}
		}

		public NormeRex.Data.Report.EvaluationTableData.Row TableRow
		{
			get {
				return this.tableRow.Value;
			}
		}

		private NormeRex.Data.Xml.ChartTypeDataSeries CreateChartSeries()
		{
			// Callers of ChartSeries must handle null for points that are not chartable.
			if (!this.CanBeAddedToChart) {
				return null;
			}
			return new NormeRex.Data.Xml.ChartTypeDataSeries {
				AllowFlagging = false,
				AllowFlaggingSpecified = true,
				Name = this.point.Name,
				Type = NormeRex.Data.Xml.ChartTypeDataSeriesType.InputPoints,
				Hidden = false,
				HiddenSpecified = true,
				Appearance = new NormeRex.Data.Xml.ChartTypeDataSeriesAppearance {
					Marker = NormeRex.Data.Xml.Marker.Triangle,
					MarkerSpecified = true,
					MarkerColour = this.colour,
					LineColour = this.colour,
					LineShow = true,
					LineShowSpecified = true
				},
				Point = new NormeRex.Data.Xml.ChartTypeDataSeriesPoint[] {
					new NormeRex.Data.Xml.ChartTypeDataSeriesPoint {
						// The series holds just the evaluated point, drawn as a triangle in the
						// given colour.
						X = this.point.X,
						Y = this.point.Y
					}
				}
			};
		}

		private NormeRex.Data.Xml.ReportChartSeries CreateReportSeries()
		{
			if (!this.CanBeAddedToChart) {
				return null;
			}
			// The list always has three entries, so list[0] is present; its name is the point's
			// own name.
			List<NormeRex.Analysis.Core.Helpers.EvaluationPoint> list = this.GetLinePoints();
			return new NormeRex.Data.Xml.ReportChartSeries {
				Name = list[0].Name,
				Type = NormeRex.Data.Xml.ReportChartSeriesType.Line,
				Hidden = true,
				HiddenSpecified = true,
				Point = (from linePoint in list
				         select new NormeRex.Data.Xml.ReportChartSeriesPoint {
				         	// X is passed as formatted text using the shared culture, while Y
				         	// stays numeric.
				         	X = NormeRex.Data.DoubleFormatting.FormatRaw(linePoint.X, CultureHolder.Culture),
				         	Y = linePoint.Y
				         }).ToArray(),
				Appearance = new NormeRex.Data.Xml.ReportChartSeriesAppearance {
					Marker = NormeRex.Data.Xml.ReportChartSeriesAppearanceMarker.None,
					MarkerSpecified = true,
					MarkerColour = this.colour,
					LineColour = this.colour
				}
			};
		}

		/// <summary>
		/// Builds an L-shaped path from the left edge at the point's height, to the point, then
		/// down to the bottom edge; for a point (5, 20) with X min 0 and Y min 10 this gives
		/// (0,20), (5,20), (5,10). Only the middle entry keeps the point's Id; the two edge entries
		/// get an empty Id.
		/// </summary>
		private List<NormeRex.Analysis.Core.Helpers.EvaluationPoint> GetLinePoints()
		{
			return new List<NormeRex.Analysis.Core.Helpers.EvaluationPoint> {
				new NormeRex.Analysis.Core.Helpers.EvaluationPoint(this.axisBounds.XBounds.Min, this.point.Y, string.Empty, this.point.Name),
				new NormeRex.Analysis.Core.Helpers.EvaluationPoint(this.point.X, this.point.Y, this.point.Id, this.point.Name),
				new NormeRex.Analysis.Core.Helpers.EvaluationPoint(this.point.X, this.axisBounds.YBounds.Min, string.Empty, this.point.Name)
			};
		}

		private NormeRex.Data.Report.EvaluationTableData.Row CreateTableRow()
		{
			// Description falls back to the expression when it is null or empty; any non-empty
			// error replaces the formatted result and sets IsError, so both fields follow the same
			// test.
			return new NormeRex.Data.Report.EvaluationTableData.Row {
				FirstColumn = this.firstColumn,
				Description = (((!string.IsNullOrEmpty(this.evaluation.Description)) ? this.evaluation.Description : this.evaluation.Expression)),
				Result = ((string.IsNullOrEmpty(this.error)) ? NormeRex.Data.DoubleFormatting.Format(this.result, CultureHolder.Culture) : this.error),
				IsError = !string.IsNullOrEmpty(this.error)
			};
		}
	}
}
