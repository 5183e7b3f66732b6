/*
 * Holds one evaluated point on a curve and turns it on demand into three forms: an input-point
 * series for the analysis control, a line series for the report chart, and a row for the
 * evaluation table. Each form is built on first access and cached by Lazy. Both chart forms return
 * null when CanBeAddedToChart is false, while the table row is always built. The report form draws
 * guide lines from the chart's left edge to the point and then down to the bottom edge, using the
 * ChartBounds minimums.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
    internal class EvaluationsData
    {
        /// <summary>
        /// Default Lazy mode, so each builder runs at most once, even when accessed from several
        /// threads.
        /// </summary>
        private readonly Lazy<ChartTypeDataSeries> _chartTypeDataSeriesLazy;
        private readonly Lazy<ReportChartSeries> _reportChartSeriesLazy;
        private readonly Lazy<EvaluationTableData.Row> _evaluationTableRowLazy;
        private readonly string _color;
        private readonly EvaluationPoint _dataPoint;
        private readonly CurveEvaluation _evaluation;
        private readonly string _curveName;
        /// <summary>
        /// Shown only when _errorMessage is empty; otherwise the message replaces it in the table
        /// row.
        /// </summary>
        private readonly double _result;
        private readonly string _errorMessage;
        /// <summary>
        /// Only the X and Y minimums are read, to anchor the guide lines.
        /// </summary>
        private readonly ChartBounds _context;

        /// <summary>
        /// Set once in the constructor; SeriesData filters on it before reading either chart form,
        /// so the null results never reach a chart.
        /// </summary>
        public bool CanBeAddedToChart { get; }

        public ChartTypeDataSeries AsAnalysisControlSeries => _chartTypeDataSeriesLazy.Value;

        public ReportChartSeries AsReportChartSeries => _reportChartSeriesLazy.Value;

        public EvaluationTableData.Row AsEvaluationRow => _evaluationTableRowLazy.Value;

        public EvaluationsData(CurveEvaluation evaluation, string curveName, EvaluationPoint dataPoint, ChartBounds context,
            double result, string color, string errorMessage, bool canBeAddedToChart) {
            _evaluation = evaluation;
            _curveName = curveName;
            _dataPoint = dataPoint;
            _context = context;
            _result = result;
            _color = color;
            _errorMessage = errorMessage;
            CanBeAddedToChart = canBeAddedToChart;
            _chartTypeDataSeriesLazy = new Lazy<ChartTypeDataSeries>(GetAnalysisControlSeries);
            _reportChartSeriesLazy = new Lazy<ReportChartSeries>(GetReportChartSeries);
            _evaluationTableRowLazy = new Lazy<EvaluationTableData.Row>(GetEvaluationRow);
        }

        private ChartTypeDataSeries GetAnalysisControlSeries() {
            if (!CanBeAddedToChart) {
                return null;
            }

            // A single cross marker in the evaluation color, with the line shown.
            var series = new ChartTypeDataSeriesAppearance {
                Marker = Marker.Cross,
                MarkerSpecified = true,
                MarkerColour = _color,
                LineColour = _color,
                LineShow = true,
                LineShowSpecified = true,
            };

            // One point at the evaluated coordinates; flagging is turned off for this series.
            var dataSeries = new ChartTypeDataSeries {
                AllowFlagging = false,
                AllowFlaggingSpecified = true,
                Name = _dataPoint.Name,
                Type = ChartTypeDataSeriesType.InputPoints,
                Hidden = false,
                HiddenSpecified = true,
                Appearance = series,
                Point = new[]
                {
                    new ChartTypeDataSeriesPoint
                    {
                        X = _dataPoint.X,
                        Y = _dataPoint.Y
                    }
                }
            };
            return dataSeries;
        }

        private ReportChartSeries GetReportChartSeries() {
            if (!CanBeAddedToChart) {
                return null;
            }

            // Always three points, all carrying the data point's name, so the first one supplies
            // the series name.
            var repSeriesPoints = GetEvaluationPlotPoints();

            // The report series is a hidden line with no markers, tracing the guide path.
            var reportChartSeries = new ReportChartSeries {
                Name = repSeriesPoints[0].Name,
                Type = ReportChartSeriesType.Line,
                Hidden = true,
                HiddenSpecified = true,
                Point = repSeriesPoints.Select(p => new ReportChartSeriesPoint {
                    X = DoubleFormatting.FormatRaw(p.X),
                    Y = p.Y,
                }).ToArray(),
                Appearance = new ReportChartSeriesAppearance {
                    Marker = Data.Xml.ReportChartSeriesAppearanceMarker.None,
                    MarkerSpecified = true,
                    MarkerColour = _color,
                    LineColour = _color
                }
            };
            return reportChartSeries;
        }

        /// <summary>
        /// With bounds minimums (0, 0) and a point at (5, 12) this gives (0, 12), (5, 12) and (5,
        /// 0): a horizontal line from the left edge to the point, then a vertical line down to the
        /// bottom edge. Only the middle point carries the point's Id.
        /// </summary>
        private List<EvaluationPoint> GetEvaluationPlotPoints() {
            var repSeriesPoints = new List<EvaluationPoint> {
                new EvaluationPoint(_context.XBounds.Min, _dataPoint.Y, string.Empty, _dataPoint.Name),
                new EvaluationPoint(_dataPoint.X, _dataPoint.Y, _dataPoint.Id, _dataPoint.Name),
                new EvaluationPoint(_dataPoint.X, _context.YBounds.Min, string.Empty, _dataPoint.Name)
            };
            return repSeriesPoints;
        }

        private EvaluationTableData.Row GetEvaluationRow() {
            // The description falls back to the expression when it is empty. The result cell shows
            // the error message when there is one, otherwise the formatted number, and IsError
            // records which of the two was used.
            var evaluation = new EvaluationTableData.Row {
                FirstColumn = _curveName,
                Description = string.IsNullOrEmpty(_evaluation.Description) ? _evaluation.Expression : _evaluation.Description,
                Result = string.IsNullOrEmpty(_errorMessage) ? DoubleFormatting.Format(_result, null) : _errorMessage,
                IsError = !string.IsNullOrEmpty(_errorMessage),
            };
            return evaluation;
        }
    }
}
