/*
 * Builds a cluster-analysis scatter chart for a report from the transform matrices of one z
 * container. The constructor reads the output matrix and takes each usable position's first value,
 * truncated to an int, as its cluster number. It groups position indices by that number and pairs
 * each index with X and Y values from the first two input matrices, caching the result as
 * SeriesData. Generate and GetXAxisBounds both read that cache, and Generate emits per-cluster
 * series coloured from a generated palette, with a series layout that depends on the total point
 * count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
    internal class ClusterAnalysisChartContentGenerator : ChartContentGenerator<TransformSettingsClusterAnalysis>
    {
        /// <summary>
        ///     We already have the 4 most common colors (red, green, blue and yellow) used in the
        ///     HighContent plate map so let's skip those
        /// </summary>
        private const int NumberOfMostCommonColorsToSkip = 4;

        /// <summary>
        /// Holds 256 generated colours minus the first 4, so 252 entries. It is indexed directly by
        /// cluster number, which therefore has to fall in 0 to 251.
        /// </summary>
        private IReadOnlyList<string> UniqueColors { get; }
        protected override CustomizableChartType ChartType => CustomizableChartType.ClusterAnalysis;
        /// <summary>
        /// Holds one entry per distinct cluster number, in order of first appearance. It is
        /// materialised once so that later enumerations don't re-read the containers.
        /// </summary>
        private IReadOnlyList<ClusterSeriesData> SeriesData { get; }

        public ClusterAnalysisChartContentGenerator(TransformReportGeneratorContext<TransformSettingsClusterAnalysis> context, int zContainerIndex, ChartAxisData chartAxisData) : base(context, zContainerIndex, chartAxisData)
        {
            const int numberOfColorsToGenerate = 256;

            UniqueColors = ColorHelper.UniqueColors(numberOfColorsToGenerate)
                                      .Skip(NumberOfMostCommonColorsToSkip)
                                      .ToArray();
            SeriesData = BuildSeriesData()
                        .ToArray();
        }

        private IEnumerable<ClusterSeriesData> BuildSeriesData()
        {
            // The key is the cluster number and the elements are position indices. For example,
            // output values 2, 0, 2 at indices 0, 1, 2 give group 2 with [0, 2] and group 0 with
            // [1].
            return EnumerateOutputMatrixData().GroupBy(x => x.Item, selector => selector.Index)
                                              .Select(data => new ClusterSeriesData(data.Key, EnumerateInputMatrixData(data).ToArray()));
        }

        private IEnumerable<IndexedItem<int>> EnumerateOutputMatrixData()
        {
            // The output matrix is looked up inside this generator's z container by the output
            // matrix's own z index.
            var outputMatrix = Context.Containers[ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex];
            // The index advances for every position. Positions that are flagged or empty, or
            // whose first point is flagged, are skipped but still use up an index.
            var currentZPositionIndex = -1;
            foreach (var position in outputMatrix.AsEnumerable())
            {
                currentZPositionIndex++;
                if (position.IsFlaggedOrEmpty())
                {
                    continue;
                }

                // Only the first point of each position is read.
                var firstPoint = position.AsEnumerable().First();
                if (!firstPoint.IsFlagged)
                {
                    // The cast truncates toward zero, so 2.9 gives cluster 2 and -0.5 gives
                    // cluster 0.
                    var output = (int)firstPoint.GetValue<double>();
                    yield return new IndexedItem<int>(currentZPositionIndex, output);
                }
            }
        }

        private IEnumerable<Point> EnumerateInputMatrixData(IEnumerable<int> zPositionIndices)
        {
            var container = Context.Containers[ZContainerIndex];
            // The index from the output matrix is reused here, so both input matrices must share
            // its position layout. Flags on input points are not checked.
            var inputXMatrix = container[Context.TransformMatrixData.InputMatrices[0].ZIndex];
            var inputYMatrix = container[Context.TransformMatrixData.InputMatrices[1].ZIndex];

            foreach (var zPositionIndex in zPositionIndices)
            {
                var x = inputXMatrix[zPositionIndex][0].GetValue<double>();
                var y = inputYMatrix[zPositionIndex][0].GetValue<double>();
                yield return new Point(x, y, zPositionIndex);
            }
        }

        /// <summary>
        /// Only the content-item overload below produces chart content.
        /// </summary>
        public override AnalysisControl Generate(ICalculationLoggerBase logger, string id) => throw new NotSupportedException();

        public override IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            var content = GenerateReportChart(contentItem.Id);
            var thisCustomization = ResolveChartCustomization();
            content.ChartCustomization = thisCustomization;
            content.Series.AddRange(EnumerateReportChartSeries());
            content.RowSpaceAfter = 1;
            yield return content;
        }

        protected override ChartCustomization GetCustomizationData()
        {
            return Context.ChartSettings.ChartCustomization.UpdateDualCustomization(Context.Transform, Context.ProcessorData);
        }

        private IEnumerable<ReportChartSeries> EnumerateReportChartSeries()
        {
            // More than 255 points in total selects the compact layout with two series per
            // cluster; otherwise each point gets its own series. Three clusters of 100 points
            // (300) give 6 series, while three clusters of 50 (150) give 3 × (1 + 50 + 1) = 156.
            return SeriesData.SelectMany(c => c.Points).Count() > 255
                       ? SeriesData.SelectMany(BuildCompactSeries)
                       : SeriesData.SelectMany(BuildExtendedSeries);
        }

        private IEnumerable<ReportChartSeries> BuildCompactSeries(ClusterSeriesData clusterData)
        {
            var color = UniqueColors[clusterData.Index];
            // The same points are emitted once against the X-axis target and once against the
            // Y-axis target, under one cluster colour.
            return BuildSingleClusterSeries(clusterData.Index, clusterData.Points, color, ReportChartSeriesTarget.XAxis)
                   .Concat(BuildSingleClusterSeries(clusterData.Index, clusterData.Points, color, ReportChartSeriesTarget.YAxis));
        }

        private IEnumerable<ReportChartSeries> BuildExtendedSeries(ClusterSeriesData clusterData)
        {
            var color = UniqueColors[clusterData.Index];
            // There is one legend series of all points on the X-axis target, followed by the
            // per-point series on the Y-axis target.
            return BuildSingleClusterSeries(clusterData.Index, clusterData.Points, color, ReportChartSeriesTarget.XAxis)
                   .Concat(BuildPerPointClusterSeries(clusterData.Index, clusterData.Points, color));
        }

        private IEnumerable<ReportChartSeries> BuildSingleClusterSeries(int clusterIndex, IReadOnlyList<Point> dataPoint, string color, ReportChartSeriesTarget target = ReportChartSeriesTarget.XAxis)
        {
            var serieData = dataPoint.Select(x => BuildSeriesPoint(x, color))
                                     .ToArray();

            var name = $"Group {clusterIndex}";
            yield return BuildChartSeries(name, color, true, target, serieData);
        }

        private IEnumerable<ReportChartSeries> BuildPerPointClusterSeries(int clusterIndex, IReadOnlyList<Point> dataPoint, string color, ReportChartSeriesTarget target = ReportChartSeriesTarget.YAxis)
        {
            foreach (var point in dataPoint)
            {
                // The position id is derived from the index and the layout width. Context.Layout
                // must be a BaseLayout, or the cast throws.
                var name = PositionHelpers.GetPositionId(point.ZPositionIndex, ((BaseLayout)Context.Layout).Width);
                var data = BuildSeriesPoint(point, color);
                // Per-point series are kept out of the legend so that the cluster shows up only
                // once.
                yield return BuildChartSeries(name, color, false, target, data);
            }

            var seriesName = $"Group {clusterIndex}";
            // This empty series carries the legend entry for the per-point series of this cluster.
            yield return BuildChartSeries(seriesName, color, true, target);
        }

        private ReportChartSeries BuildChartSeries(string seriesName, string color, bool showLegend, ReportChartSeriesTarget target, params ReportChartSeriesPoint[] points)
        {
            // The *Specified flags follow the XmlSerializer pattern, where an optional value is
            // written only when its flag is true. The type is Line, but the appearance turns the
            // line off, leaving markers in the cluster colour.
            return new ReportChartSeries
                   {
                       Name = seriesName,
                       ShowLegend = showLegend,
                       ShowLegendSpecified = true,
                       Hidden = true,
                       HiddenSpecified = true,
                       Type = ReportChartSeriesType.Line,
                       Point = points,
                       Colour = color,
                       Appearance = GetSeriesAppearance(color),
                       Target = target,
                       TargetSpecified = true
                   };
        }

        private ReportChartSeriesPoint BuildSeriesPoint(Point point, string color)
        {
            return new ReportChartSeriesPoint
                   {
                       X = DoubleFormattingTypes.SignificantFigures(point.X, 7, (CultureInfo)null),
                       Y = Math.Round(point.Y, 7),
                       Colour = color
                   };
        }

        private static ReportChartSeriesAppearance GetSeriesAppearance(string color)
        {
            return new ReportChartSeriesAppearance
                   {
                       LineShow = false,
                       LineShowSpecified = true,
                       MarkerColour = color
                   };
        }

        protected override Bounds GetXAxisBounds()
        {
            // Bounds come from the cached points' raw X values, not the formatted ones. With no
            // points at all, Min throws InvalidOperationException.
            var values = SeriesData.SelectMany(x => x.Points)
                                   .Select(x => x.X)
                                   .ToArray();

            var bounds = new Bounds(values.Min(), values.Max());
            return bounds;
        }

        /// <summary>
        /// Index is the cluster number, used for both the series name and the colour lookup.
        /// </summary>
        private struct ClusterSeriesData
        {
            public int Index { get; }
            public IReadOnlyList<Point> Points { get; }

            public ClusterSeriesData(int index, IReadOnlyList<Point> points)
            {
                Index = index;
                Points = points;
            }
        }

        private struct Point
        {
            public double X { get; }
            public double Y { get; }
            /// <summary>
            /// This keeps the source position so that per-point series can be named by position id.
            /// </summary>
            public int ZPositionIndex { get; }

            public Point(double x, double y, int zPositionIndex)
            {
                X = x;
                Y = y;
                ZPositionIndex = zPositionIndex;
            }
        }
    }
}
