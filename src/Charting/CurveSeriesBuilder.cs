using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
    /// <summary>
    /// This class facilitate on the fly generation of chart series from export curves and transform fit curves.
    /// </summary>
    internal class CurveSeriesBuilder
    {
        private readonly string color;
        private readonly Curve curveElement;
        private readonly ITransformCurveFit tranformCurveFit;
        private readonly int uContainerIndex;
        private readonly CurveOverlayReportCurve originalCurve;
        private readonly Lazy<IEnumerable<ReportChartSeries>> wormSeriesLazy;
        private readonly Lazy<IEnumerable<ChartTypeDataSeries>> staircaseSeriesLazy;
        private readonly AxisBounds commonStatistics;
        private readonly List<EvaluationSeries> evaluationsData = new List<EvaluationSeries>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="originalCurve">original curve definition</param>
        /// <param name="curveElement">Curve input element (curve fit settings, export range, calibration data)</param>
        /// <param name="transformCurveFit">Curve fit to generate export curve.</param>
        /// <param name="context">shared parameters which are required to generate all wrom series</param>
        /// <param name="color">color of ReporetChartSeries</param>
        /// <param name="uContainerIndex"></param>
        public CurveSeriesBuilder(CurveOverlayReportCurve originalCurve, Curve curveElement, ITransformCurveFit transformCurveFit, AxisBounds context,
            string color, int uContainerIndex)
        {
            this.curveElement = curveElement;
            commonStatistics = context;
            this.color = color;
            this.uContainerIndex = uContainerIndex;
            this.originalCurve = originalCurve;
            this.tranformCurveFit = transformCurveFit;

            // Both series sets are built on first access and then cached; each enumeration of the
            // cached iterator re-runs the generator and builds new series objects.
            this.wormSeriesLazy = new Lazy<IEnumerable<ReportChartSeries>>(RenerateChartSeries);
            this.staircaseSeriesLazy = new Lazy<IEnumerable<ChartTypeDataSeries>>(GenerateChartTypeDataSeries);
        }

        public string Color
        {
            get { return color; }
        }

        /// <summary>
        /// Curve element (curve fit settings, export range, calibration data) used to generate follow the dot chart series.
        /// </summary>
        public Curve CurveElement
        {
            get { return curveElement; }
        }

        /// <summary>
        /// Curve fit to generate the export curve.
        /// </summary>
        public ITransformCurveFit TransformCurveFit
        {
            get { return tranformCurveFit; }
        }

        /// <summary>
        /// An evaluated curve.
        /// Sampled points generated from export curve settings.
        /// Statistics to reduce number of points on the chart.
        /// </summary>
        public List<EvaluationSeries> EvaluationsData
        {
            get { return evaluationsData; }
        }

        /// <summary>
        /// Index of UPanel reported ae <see cref="ContainerIndex">ContainerIndex</see>.
        /// </summary>
        public int UContainerIndex
        {
            get { return uContainerIndex; }
        }

        /// <summary>
        /// Original curve as it was on input of the curve overlay report. Information from the original curve is used to generate paremeters for follow the dot curve.
        /// </summary>
        public CurveOverlayReportCurve OriginalCurve
        {
            get { return originalCurve; }
        }


        /// <summary>
        /// Generates follow the dot chart series optionaly with calibration data. 
        /// </summary>
        public IEnumerable<ReportChartSeries> ReportSeries
        {
            get { return wormSeriesLazy.Value; }
        }

        /// <summary>
        /// Generates staircase style charts type data series optionaly with calibration data. 
        /// </summary>
        public IEnumerable<ChartTypeDataSeries> ChartTypeSeries
        {
            get { return staircaseSeriesLazy.Value; }
        }

        private AxisBounds Context
        {
            get { return commonStatistics; }
        }

        /// <summary>
        /// A new builder is created per generator so the two lazy results do not share builder
        /// state; both clip to the common X bounds.
        /// </summary>
        private CurveChartSeriesBuilder CreateChartSeriesBuilder()
        {
            var builder = new CurveChartSeriesBuilder(
                new CurveFitProperties(CurveElement.TransformSettings),
                Context.XBounds,
                CurveElement.TransformSettings,
                CurveElement.Name
            );
            return builder;
        }

        private IEnumerable<ReportChartSeries> RenerateChartSeries()
        {
            CurveChartSeriesBuilder builder = CreateChartSeriesBuilder();

            ReportChartSeries result = builder.BuildSeries(TransformCurveFit, null, Color);
            yield return result;
            // The calibration series is emitted only when there is at least one average point with
            // a specified error; with none, only the fitted line and evaluations are returned.
            if (CurveElement.CalibrationData != null && CurveElement.CalibrationData.AveragePoints != null &&
                CurveElement.CalibrationData.AveragePoints.Any(cp => cp.ErrorSpecified))
            {
                // Only average points whose error is specified go in, so every emitted point
                // carries an error bar; the series stays hidden and out of the legend and exists
                // to supply the error bars.
                ReportChartSeries calibrationSeries = new ReportChartSeries()
                {
                    Type = ReportChartSeriesType.InputPoints,
                    Hidden = true,
                    HiddenSpecified = true,
                    Point = CurveElement.CalibrationData.AveragePoints.Where(cp => cp.ErrorSpecified).Select(
                        ReportChartSeriesPointFromCurveLibraryDataPoint
                    ).ToArray(),
                    ShowLegendSpecified = true,
                    ShowLegend = false,
                    Colour = Color,
                    Appearance = new ReportChartSeriesAppearance()
                    {
                        Marker = ReportChartSeriesAppearanceMarker.None,
                        MarkerSpecified = true,
                        ErrorBarColor = Color
                    }
                };
                yield return calibrationSeries;
            }
            // Only evaluations flagged CanBeAddedToChart are emitted, in list order, after the
            // fitted line.
            if (EvaluationsData.Any())
            {
                foreach (EvaluationSeries ced in EvaluationsData.Where(cd => cd.CanBeAddedToChart))
                    yield return ced.ReportSeries;
            }
            // Iterator method: nothing here runs until the Lazy is first read, and that result is
            // cached, so evaluations added to EvaluationsData after the first read of ReportSeries
            // do not show up in it.
            yield break;
        }

        private IEnumerable<ChartTypeDataSeries> GenerateChartTypeDataSeries()
        {
            CurveChartSeriesBuilder builder = CreateChartSeriesBuilder();

            ChartTypeDataSeries result = builder.BuildTypedSeries(TransformCurveFit, null, Color);
            // This must run before Appearance is set because it only touches ErrorBars; when no
            // average point has a specified error, ErrorBars is left as BuildTypedSeries made it.
            EnhancementChartTypeDataSeresWithCalibrationData(result);
            // An empty or null curve name keeps whatever name BuildTypedSeries assigned.
            if (!string.IsNullOrEmpty(CurveElement.Name))
                result.Name = CurveElement.Name;
            ChartTypeDataSeriesAppearance appearance = new ChartTypeDataSeriesAppearance();
            appearance.MarkerColour = Color;
            appearance.LineColour = Color;
            // Replaces any appearance from BuildTypedSeries so that markers and line both use this
            // curve's colour.
            result.Appearance = appearance;
            yield return result;
            if (EvaluationsData.Any())
            {
                foreach (EvaluationSeries ced in EvaluationsData.Where(cd => cd.CanBeAddedToChart))
                    yield return ced.ChartSeries;
            }
            yield break;
        }

        /// <summary>
        /// Converts calibration averages with a specified error into error bars on the stepped
        /// series, keeping their X, Y and error values.
        /// </summary>
        private void EnhancementChartTypeDataSeresWithCalibrationData(ChartTypeDataSeries chartTypeDataSeries)
        {
            if (CurveElement.CalibrationData != null && CurveElement.CalibrationData.AveragePoints != null &&
                CurveElement.CalibrationData.AveragePoints.Any(cp => cp.ErrorSpecified))
            {
                chartTypeDataSeries.ErrorBars = CurveElement.CalibrationData.AveragePoints.Where(cp => cp.ErrorSpecified).Select(
                    cp => new ChartTypeDataSeriesErrorBars()
                    {
                        Error = cp.Error,
                        ErrorSpecified = true,
                        Y = cp.Y,
                        X = cp.X
                    }).ToArray();
            }
        }


        /// <summary>
        /// X is formatted to 7 significant figures in the shared culture while Y is rounded to 7
        /// decimal places, so a small X keeps precision that a small Y may lose.
        /// </summary>
        private ReportChartSeriesPoint ReportChartSeriesPointFromCurveLibraryDataPoint(CurveLibraryDataPoint cp)
        {
            return new ReportChartSeriesPoint()
            {
                X = DoubleFormattingTypes.SignificantFigures(cp.X, 7, CultureHolder.Culture),
                Y = Math.Round(cp.Y, 7),
                ErrorBoth = cp.Error,
                ErrorBothSpecified = true,
                Colour = Color
            };
        }
    }
}
