/*
 * Wraps one fitted curve with its color and 1-based container index, and produces the series that
 * draw it in report charts and in the analysis control. The report output is the fit line, then an
 * error-bar series of average calibration points that have an error, then one series per chartable
 * evaluation. The analysis-control output puts the fit line first, with error bars attached to it,
 * and then the evaluation series. Lazy caches only the iterator object, not its items, so each
 * enumeration reruns the body. The fit line is rebuilt every time, and EvaluationsData is read as
 * it stands at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.Fitting;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
    internal class SeriesData
    {
        private readonly Lazy<IEnumerable<ReportChartSeries>> _reportChartSeriesLazy;
        private readonly Lazy<IEnumerable<ChartTypeDataSeries>> _chartTypeDataSeriesLazy;

        public string Color { get; }
        public Curve CurveElement { get; }
        public ITransformCurveFit TransformCurveFit { get; }
        public int UContainerIndex { get; }
        public CurveOverlayReportCurve OriginalCurve { get; }
        /// <summary>
        /// Filled by callers after construction and read only when a series sequence is enumerated.
        /// </summary>
        public List<EvaluationsData> EvaluationsData { get; } = new List<EvaluationsData>();

        public IEnumerable<ReportChartSeries> AsReportSeries => _reportChartSeriesLazy.Value;

        public IEnumerable<ChartTypeDataSeries> AsAnalysisControlSeries => _chartTypeDataSeriesLazy.Value;

        private ChartBounds Context { get; }

        public SeriesData(CurveOverlayReportCurve originalCurve, Curve curveElement, ITransformCurveFit transformCurveFit, ChartBounds context, string color, int uContainerIndex) {
            CurveElement = curveElement;
            Context = context;
            Color = color;
            UContainerIndex = uContainerIndex;
            OriginalCurve = originalCurve;
            TransformCurveFit = transformCurveFit;
            _reportChartSeriesLazy = new Lazy<IEnumerable<ReportChartSeries>>(GetReportSeries);
            _chartTypeDataSeriesLazy = new Lazy<IEnumerable<ChartTypeDataSeries>>(GetAnalysisControlSeries);
        }

        /// <summary>
        /// A new factory for each call, taking the fit settings from the curve's TransformSettings
        /// and the X range from the chart bounds.
        /// </summary>
        private FitLineFactory CreateFitLineFactory() {
            var fitProperties = new FitProperties(CurveElement.TransformSettings);
            Bounds xBounds = Context.XBounds;
            return new FitLineFactory(fitProperties, xBounds, CurveElement.TransformSettings, CurveElement.Name);
        }

        private IEnumerable<ReportChartSeries> GetReportSeries() {
            var series = CreateFitLineFactory().CreateReportSeries(TransformCurveFit, null, Color);
            yield return series;

            // Comparing with true makes a missing CalibrationData or AveragePoints count as having
            // no error points.
            if (CurveElement.CalibrationData?.AveragePoints?.Any(p => p.ErrorSpecified) == true) {
                var plot = new ReportChartSeries {
                    Type = ReportChartSeriesType.InputPoints,
                    Hidden = true,
                    HiddenSpecified = true,
                    Point = CurveElement.CalibrationData.AveragePoints.Where(p => p.ErrorSpecified).Select(x => new ReportChartSeriesPoint {
                        X = DoubleFormattingTypes.SignificantFigures(x.X, 7),
                        Y = Math.Round(x.Y, 7),
                        ErrorBoth = x.Error,
                        ErrorBothSpecified = true,
                        Colour = Color,
                    }).ToArray(),
                    ShowLegendSpecified = true,
                    ShowLegend = false,
                    Colour = Color,
                    Appearance = new ReportChartSeriesAppearance {
                        Marker = ReportChartSeriesAppearanceMarker.None,
                        MarkerSpecified = true,
                        ErrorBarColor = Color
                    }
                };
                yield return plot;
            }

            if (!EvaluationsData.Any()) {
                yield break;
            }

            // Only chartable evaluations are taken, because the others return null series.
            foreach (var evaluationData in EvaluationsData.Where(e => e.CanBeAddedToChart)) {
                yield return evaluationData.AsReportChartSeries;
            }
        }


        private IEnumerable<ChartTypeDataSeries> GetAnalysisControlSeries() {
            var series = CreateFitLineFactory().CreateAnalysisChartSeries(TransformCurveFit, null, Color);
            AddErrorPoints(series);
            // The fit series keeps the factory's name when the curve has none.
            if (!string.IsNullOrEmpty(CurveElement.Name)) {
                series.Name = CurveElement.Name;
            }
            // Replaces the whole appearance object, so only these two colors survive from whatever
            // appearance the factory set.
            series.Appearance = new ChartTypeDataSeriesAppearance {
                MarkerColour = Color,
                LineColour = Color
            };
            yield return series;

            if (!EvaluationsData.Any()) {
                yield break;
            }

            foreach (var evaluationData in EvaluationsData.Where(e => e.CanBeAddedToChart)) {
                yield return evaluationData.AsAnalysisControlSeries;
            }
        }

        /// <summary>
        /// Error bars go onto the fit series itself here, whereas the report gets a separate
        /// series; ErrorBars is left untouched when no point has an error.
        /// </summary>
        private void AddErrorPoints(ChartTypeDataSeries series) {
            if (CurveElement.CalibrationData?.AveragePoints?.Any(p => p.ErrorSpecified) == true) {
                series.ErrorBars = CurveElement.CalibrationData.AveragePoints.Where(p => p.ErrorSpecified).Select(p => new ChartTypeDataSeriesErrorBars {
                    Error = p.Error,
                    ErrorSpecified = true,
                    Y = p.Y,
                    X = p.X
                }).ToArray();
            }
        }
    }
}
