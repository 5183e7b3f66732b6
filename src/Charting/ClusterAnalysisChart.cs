/*
 * Builds an XY scatter chart of cluster assignments. The constructor reads the output matrix of
 * the current container and takes the first value at each usable position as a cluster number. It
 * groups the position indices by that number, then reads X and Y from the first and second input
 * matrices at the same index. Report generation turns each group into series coloured by its
 * cluster number. The cached groups also give the value range from the smallest and largest X.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal class ClusterAnalysisChart : ChartTransformBase<NormeRex.Data.Xml.TransformSettingsClusterAnalysis>
    {
        readonly IReadOnlyList<string> uniqueColors;
        private const int SkippedColorCount = 4;
        readonly IReadOnlyList<SeriesGroup> seriesData;

        public ClusterAnalysisChart(TransformReportGenerator<NormeRex.Data.Xml.TransformSettingsClusterAnalysis> context, int zContainerIndex, ChartAxisTypeSettings axisTypeSettings)
            : base(context, zContainerIndex, axisTypeSettings)
        {
            // Of the 256 generated colours, the first four are dropped, which leaves 252. A
            // cluster number is used directly as an index into this list, so cluster numbers must
            // lie from 0 to 251. Any other number throws.
            uniqueColors = ColorHelper.UniqueColors(256).Skip(SkippedColorCount).ToArray();
            // The groups are built once, here, so the matrices are read a single time.
            // CreateSeries and CreateValueRange both reuse this array.
            seriesData = CreateSeriesGroups().ToArray();
        }
 
        IReadOnlyList<string> UniqueColors => uniqueColors;

        protected override CustomizableChartType ChartType => CustomizableChartType.XYScatter;

        IReadOnlyList<SeriesGroup> SeriesData => seriesData;

        IEnumerable<SeriesGroup> CreateSeriesGroups()
        {
            var i = GetClusterIndices();
            // GroupBy keeps the groups in the order each cluster number first appears during the
            // scan. Series order therefore follows first occurrence, not the sorted cluster
            // number.
            return i.GroupBy(x => x.Item, x => x.Index).Select(x => new SeriesGroup(x.Key, GetPoints(x).ToArray()));
        }

        IEnumerable<NormeRex.IndexedItem<int>> GetClusterIndices()
        {
            var matrix = Context.Containers[ZContainerIndex][Context.TransformMatrixData.OutputMatrix.ZIndex];
            var index = 0;

            foreach (var position in matrix.AsEnumerable())
            {
                // The counter advances before the skip checks. The yielded index therefore stays
                // the position's offset in the matrix, even after skipped positions. GetPoints
                // relies on this to read the same position in the input matrices.
                var positionIndex = index++;
                if (position.IsFlaggedOrEmpty())
                {
                    continue;
                }

                var point = position.AsEnumerable().First();
                if (point.IsFlagged)
                {
                    continue;
                }

                // The cast truncates toward zero, so 2.9 becomes cluster 2 and -0.5 becomes
                // cluster 0.
                yield return new NormeRex.IndexedItem<int>(positionIndex, (int)point.GetValue<double>());
            }
        }

        IEnumerable<PlotPoint> GetPoints(IEnumerable<int> indices)
        {
            var matrix1 = Context.Containers[ZContainerIndex][Context.TransformMatrixData.InputMatrices[0].ZIndex];
            var matrix2 = Context.Containers[ZContainerIndex][Context.TransformMatrixData.InputMatrices[1].ZIndex];

            foreach (var i in indices)
            {
                // Only the first value at each input position is read. Only the output matrix's
                // flags filter points; flags in the input matrices are not checked.
                var xValue = matrix1[i][0].GetValue<double>();
                var yValue = matrix2[i][0].GetValue<double>();

                yield return new PlotPoint(xValue, yValue, i);
            }
        }

        public override AnalysisControl CreateAnalysisControl(ICalculationLoggerBase logger, string id)
        {
            throw new NotSupportedException();
        }

        public override IEnumerable<IReportContent> GenerateReportContents(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {

            var content = CreateChartContent(contentItem.Id);
            content.ChartCustomization = GetChartCustomization();
            content.Series.AddRange(CreateSeries());
            content.RowSpaceAfter = 1;
            yield return content;

        }

        protected override ChartCustomization BuildCustomization() => CurveFitHelper.UpdateDualCustomization(Context.ChartSettings.ChartCustomization, Context.CurrentTransform, Context.ProcessorData);

        IEnumerable<ReportChartSeries> CreateSeries()
        {
            // Above 255 points in total, each group gets one series per axis. Otherwise each point
            // gets its own series on the secondary axis. For example, three clusters of 100 points
            // give 6 series. Three clusters of 50 give 3 group series, 150 point series and 3
            // empty legend series, 156 in all.
            if (SeriesData.SelectMany(x => x.Points).Count() > 255)
            {
                return SeriesData.SelectMany(x => CreateGroupSeries(x));
            }
            return SeriesData.SelectMany(x => CreateDetailedSeries(x));
        }

        IEnumerable<ReportChartSeries> CreateGroupSeries(SeriesGroup group)
        {
            var color = UniqueColors[group.Index];
            return GetGroupSeries(group.Index, group.Points, color, ReportChartSeriesTarget.PrimaryValueAxis)
                .Concat(GetGroupSeries(group.Index, group.Points, color, ReportChartSeriesTarget.SecondaryValueAxis));
        }

        IEnumerable<ReportChartSeries> CreateDetailedSeries(SeriesGroup group)
        {
            var color = UniqueColors[group.Index];
            return GetGroupSeries(group.Index, group.Points, color, ReportChartSeriesTarget.PrimaryValueAxis)
                .Concat(GetPointSeries(group.Index, group.Points, color, ReportChartSeriesTarget.SecondaryValueAxis));
        }

        IEnumerable<ReportChartSeries> GetGroupSeries(int groupIndex, IReadOnlyList<PlotPoint> points, string color, ReportChartSeriesTarget target = ReportChartSeriesTarget.PrimaryValueAxis)
        {
            yield return CreateChartSeries($"Group {groupIndex}", color, true, target, points.Select(c => CreatePoint(c, color)).ToArray());
        }

        IEnumerable<ReportChartSeries> GetPointSeries(int groupIndex, IReadOnlyList<PlotPoint> points, string color, ReportChartSeriesTarget target = ReportChartSeriesTarget.SecondaryValueAxis)
        {
            foreach (var c in points)
            {
                // Each point series is named by a position id built from the position index and
                // the layout width. It shows no legend entry.
                var positionId = PositionHelpers.GetPositionId(c.ZPositionIndex, Context.LayoutDetails.Width);
                yield return CreateChartSeries(positionId, color, false, target, CreatePoint(c, color));
            }
            // This trailing empty series carries the group's legend entry on the secondary axis,
            // because the per-point series hide theirs.
            yield return CreateChartSeries($"Group {groupIndex}", color, true, target);
        }

        /// <summary>
        /// Every series is created hidden and drawn as a scatter with lines turned off. Each
        /// Specified flag is set to true together with the value it accompanies.
        /// </summary>
        ReportChartSeries CreateChartSeries(string name, string color, bool showLegend, ReportChartSeriesTarget target, params ReportChartSeriesPoint[] points) => new ReportChartSeries
        {
            Name = name,
            ShowLegend = showLegend,
            ShowLegendSpecified = true,
            Hidden = true,
            HiddenSpecified = true,
            Type = ReportChartSeriesType.Scatter,
            Point = points,
            Colour = color,
            Appearance = CreateAppearance(color),
            Target = target,
            TargetSpecified = true,
        };

        /// <summary>
        /// X is reduced to 7 significant figures using the shared culture, while Y is rounded to 7
        /// decimal places. For example, 0.000123456789 keeps 0.0001234568 as X but becomes
        /// 0.0001235 as Y.
        /// </summary>
        ReportChartSeriesPoint CreatePoint(PlotPoint point, string color) => new ReportChartSeriesPoint
        {
            X = point.X.SignificantFigures(7, CultureHolder.Culture),
            Y = Math.Round(point.Y, 7),
            Colour = color,
        };

        static ReportChartSeriesAppearance CreateAppearance(string color) => new ReportChartSeriesAppearance
        {
            LineShow = false,
            LineShowSpecified = true,
            MarkerColour = color,
        };

        protected override SegmentRange CreateValueRange()
        {
            var xValues = SeriesData.SelectMany(x => x.Points).Select(x => x.X).ToArray();

            // Min and Max throw when there are no points, so at least one clustered point must
            // exist.
            return new SegmentRange(xValues.Min(), xValues.Max());
        }

        /// <summary>
        /// Pairs a cluster number with the points assigned to it.
        /// </summary>
        private struct SeriesGroup
        {
            readonly int index;
            readonly IReadOnlyList<PlotPoint> points;

            public SeriesGroup(int index, IReadOnlyList<PlotPoint> points)
            {
                this.index = index;
                this.points = points;
            }
            public readonly int Index => index;
            public readonly IReadOnlyList<PlotPoint> Points => points;
        }
        /// <summary>
        /// Keeps the source position index, so point series can be named after their position.
        /// </summary>
        private struct PlotPoint
        {
            readonly double x;
            readonly double y;
            readonly int zPositionIndex;

            public PlotPoint(double x, double y, int zPositionIndex)
            {
                this.x = x;
                this.y = y;
                this.zPositionIndex = zPositionIndex;
            }
            public readonly double X => x;
            public readonly double Y => y;
            public readonly int ZPositionIndex => zPositionIndex;
        }
    }
}
