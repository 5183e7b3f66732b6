/*
 * Turns one ChartContent definition into chart data for a transform content item, as either a
 * single chart or one chart per entry of SeparateChartSeries. The constructor fills a missing
 * title and an available size from the base class settings, then fixes the X range that every
 * chart and the Y-range search share. CreateChart copies the content's properties into a
 * ChartData, logs the series names and picks a lower Y bound from the visible points. Last, it
 * appends a hidden marker series for each evaluation point, which reads that Y bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
    internal class ChartGenerator : TransformContentGeneratorBase
    {
        /// <summary>
        /// Significant-figure count passed to FloorSignificant and CeilingSignificant for the
        /// configured X range.
        /// </summary>
        private const int BoundsPrecision = 7;

        /// <summary>
        /// Placeholder replaced case-insensitively by the title suffix in chart and axis titles, so
        /// "{sampleid}" matches too.
        /// </summary>
        private const string SampleIdMacros = "{SampleID}";
        private const string ReportChartSeriesAppearanceColour = "Blue";

        private ChartContent ChartContent { get; }
        private double XMin { get; }
        private double XMax { get; }

        public ChartGenerator(
            IGeneratorContext generatorContext,
            ICalculationLoggerBase logger,
            TransformContentReportContent contentItem,
            ChartContent chartContent,
            int zContainerNum)
            : base(generatorContext, logger, contentItem, zContainerNum)
        {
            ChartContent = RestoreSettings(chartContent);

            // Computed once here, so every chart from DoGenerate and every IsVisiblePoint call use
            // the same X range.
            XMin = ChartContent.XMin.FloorSignificant(BoundsPrecision);
            XMax = ChartContent.XMax.CeilingSignificant(BoundsPrecision);
        }

        protected override IEnumerable<ITableData> DoGenerate(string transformContentId)
        {
            // Separate charts get a 1-based _PartN id suffix, and each entry's Name becomes the
            // title suffix; e.g. transform id "T1" and content id "C" give "T1C_Part1",
            // "T1C_Part2".
            if (ChartContent.PlotSeparateCharts)
            {
                int chartIndex = 1;
                foreach (ChartContent.SeparateChartSeriesModel item in ChartContent.SeparateChartSeries)
                {
                    string chartId = $"{transformContentId}{ChartContent.ID}_Part{chartIndex}";
                    yield return CreateChart(item.Series, chartId, item.Name);
                    chartIndex++;
                }
            }
            else
                yield return CreateChart(ChartContent.Series, transformContentId + ChartContent.ID);
        }

        /// <summary>
        /// titleSuffix is null in the single-chart case, which leaves {SampleID} macros untouched.
        /// series.ToList() gives the chart its own list, so evaluation series appended later do not
        /// change the source sequence.
        /// </summary>
        private ChartData CreateChart(IEnumerable<ReportChartSeries> series, string chartId, string titleSuffix = null)
        {
            var chart = new ChartData
            {
                Id = chartId,
                XAxisType = ChartContent.XAxisType,
                YAxisType = ChartContent.YAxisType,
                ChartTitle = BuildChartTitle(titleSuffix),
                ChartSeries = series.ToList(),
                XMax = XMax,
                XMin = XMin,
                XAxisLogBase = ChartContent.XAxisLogBase,
                YAxisLogBase = ChartContent.YAxisLogBase,
                XAxisTitle = ApplySampleIdMacro(ChartContent.XAxisTitle, titleSuffix),
                YAxisTitle = ApplySampleIdMacro(ChartContent.YAxisTitle, titleSuffix),
                RowSpaceAfter = ChartContent.RowSpaceAfter,
                Type = ChartContent.Type,
                Size = ChartContent.Size,
                ChartCustomization = ChartContent.ChartCustomization ?? new ChartCustomization(),
                CustomizableChartType = ChartContent.CustomizableChartType
            };
            // Order matters: only content series are logged, and Y bounds are found before
            // evaluation series exist, so those series cannot widen the range yet can read
            // chart.YMin.
            LogGeneratedSeries(chart.ChartSeries);
            SetChartYBounds(chart);
            AddEvaluationSeries(chart);
            return chart;
        }

        private string BuildChartTitle(string titleSuffix)
        {
            var title = ChartContent.ChartTitle;
            // With separate charts and no configured title, the part name alone becomes the title;
            // otherwise the suffix replaces macros in the configured title.
            if (string.IsNullOrEmpty(title) && ChartContent.PlotSeparateCharts)
                return titleSuffix;

            return ApplySampleIdMacro(title, titleSuffix);
        }

        private void LogGeneratedSeries(IEnumerable<ReportChartSeries> generatedChartSeries)
        {
            // Writes a header entry, then each non-empty series name through the logger that call
            // returns.
            var calcLogger = Log.Write("Generated chart series", CalculationLogLevel.Trace);
            foreach (var descr in generatedChartSeries.Select(x => x.Name).Where(x => !string.IsNullOrEmpty(x)))
                calcLogger.Write(descr, CalculationLogLevel.Trace);
        }

        private string ApplySampleIdMacro(string value, string sampleId)
        {
            // A null value or null suffix returns the value unchanged; e.g. "Signal for
            // {sampleid}" with suffix "S1" gives "Signal for S1".
            return sampleId == null || value == null
                    ? value
                    : Regex.Replace(value, SampleIdMacros, sampleId, RegexOptions.IgnoreCase)
                ;
        }

        /// <summary>
        /// Only a lower Y bound is ever set; with no visible point, or when ExcelChartYBounds
        /// allows automatic scaling, YMin stays unspecified.
        /// </summary>
        private void SetChartYBounds(ChartData chart)
        {
            Bounds yAxisBounds = FindYAxisBounds(chart.ChartSeries);
            if (!yAxisBounds.IsSpecified)
                return;

            if (ExcelChartYBounds.CanUseAuto(yAxisBounds))
                return;

            Bounds leveledBounds = ExcelChartYBounds.Evaluate(yAxisBounds);
            chart.YMin = leveledBounds.Min;
            chart.YMinSpecified = true;
        }

        private void AddEvaluationSeries(ChartData chart)
        {
            foreach (EvaluationPoint point in ChartContent.EvaluationPoints)
            {
                chart.ChartSeries.Add(BuildEvaluationSeries(chart, point));
            }
        }

        /// <summary>
        /// Each evaluation point becomes a hidden line series with blue circle markers; the
        /// Specified flags are set alongside Hidden and Marker.
        /// </summary>
        private ReportChartSeries BuildEvaluationSeries(ChartData chart, EvaluationPoint point)
        {
            return new ReportChartSeries
            {
                Name = point.Name,
                Type = ReportChartSeriesType.Line,
                Hidden = true,
                HiddenSpecified = true,
                Point = EnumerateEvaluationSeriesPoints(point, chart).ToArray(),
                Appearance = new ReportChartSeriesAppearance
                {
                    Marker = ReportChartSeriesAppearanceMarker.Circle,
                    MarkerSpecified = true,
                    MarkerColour = ReportChartSeriesAppearanceColour,
                    LineColour = ReportChartSeriesAppearanceColour
                }
            };
        }

        private IEnumerable<ReportChartSeriesPoint> EnumerateEvaluationSeriesPoints(EvaluationPoint point, ChartData chart)
        {
            // Three points trace an L from the chart's X minimum at the point's Y, to the point,
            // then down to the chart's Y minimum; e.g. point (2, 40) with XMin 0 and YMin 10
            // yields (0, 40), (2, 40), (2, 10). X goes through SignificantFigures because points
            // hold X as text.
            foreach (var item in new[]
                         {
                             (chart.XMin, point.Y),
                             (x: point.X, point.Y),
                             (x: point.X, chart.YMin)
                         }
                         .Select(p => new ReportChartSeriesPoint
                         {
                             X = p.Item1.SignificantFigures(),
                             Y = p.Item2
                         }))
            {
                yield return item;
            }
        }

        private Bounds FindYAxisBounds(IEnumerable<ReportChartSeries> chartSeries)
        {
            // Only Y values of points whose X lies inside the X range count.
            var values = chartSeries.SelectMany(x => x.Point)
                .Where(IsVisiblePoint)
                .Select(x => x.Y)
                ;

            return GetBounds(values);
        }

        /// <summary>
        /// One pass tracks min and max; e.g. 3, -1, 5 gives (-1, 5). No values leave both null and
        /// return a parameterless Bounds, which SetChartYBounds tests through IsSpecified.
        /// </summary>
        private static Bounds GetBounds(IEnumerable<double> values)
        {
            double? yMin = null;
            double? yMax = null;

            foreach (double d in values)
            {
                if (yMax == null || yMax < d)
                    yMax = d;

                if (yMin == null || yMin > d)
                    yMin = d;
            }

            return yMax == null
                ? new Bounds()
                : new Bounds(yMin.Value, yMax.Value);
        }

        private bool IsVisiblePoint(ReportChartSeriesPoint point)
        {
            // X text that does not parse, parses to NaN or lies outside the X range excludes the
            // point, so off-range points do not stretch the Y axis.
            return double.TryParse(point.X, out double x)
                   && !double.IsNaN(x)
                   && x <= XMax
                   && x >= XMin;
        }

        /// <summary>
        /// A settings title is used only when the content has none; a settings size always replaces
        /// the content's size.
        /// </summary>
        private ChartContent RestoreSettings(ChartContent chart)
        {
            if (string.IsNullOrEmpty(chart.ChartTitle) && TryGetChartTitle(out string title))
                chart.ChartTitle = title;

            if(TryGetChartSize(out ReportChartSize size))
                chart.Size = size;

            return chart;
        }
    }
}
