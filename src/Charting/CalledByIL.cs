using System;
using System.Collections.Generic;
using System.Linq;

namespace Charting
{
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    internal class ChartBuilder
    {
        private readonly ChartSeriesBuilder chartSeriesBuilder;
        private readonly Containers<double> containers;
        public ChartBuilder(ChartSeriesBuilder chartSeriesBuilder, Containers<double> containers)
        {
            ChartSeriesBuilder builder;
            if ((builder = chartSeriesBuilder) == null) throw new ArgumentNullException("chartSeriesBuilder");
            this.chartSeriesBuilder = builder;
            this.containers = containers ?? throw new ArgumentNullException("containers");
        }

        private ChartSeriesBuilder ChartSeriesBuilder
        {
            get { return chartSeriesBuilder; }
        }


        private Containers<double> Containers
        {
            get { return containers; }
        }


        public ChartTypeData BuildChart(int containerIndex, int matrixIndex)
        {
            ChartTypeData chart = new ChartTypeData();
            List<ChartTypeDataSeries> seriesList = new List<ChartTypeDataSeries>();
            {
                int positionIndex = 0;
                // Every position in the containers is tried. Positions with no data return null
                // and are left out, so a series' place in the array is not its position index.
                while (positionIndex < Containers.NumPositions)
                {
                    {
                        ChartTypeDataSeries series = ChartSeriesBuilder.BuildSeries(containerIndex, matrixIndex, positionIndex);
                        if (series != null)
                        {
                            seriesList.Add(series);
                        }
                    }
                    {
                        positionIndex++;
                        continue;
                    }
                }
            }
            if (seriesList.Count > 0)
            {
                // Only the first series that was built is shown at first. If every position was
                // skipped, the chart gets an empty series array.
                seriesList[0].Hidden = false;
            }
            chart.Series = seriesList.ToArray();
            return chart;
        }
    }
}
namespace Charting
{
    using NormeRex;
    using NormeRex.Data;
    using NormeRex.Data.Assays;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    /// <summary>
    /// Builds one chart series per layout position. BuildSeries stores the container, matrix and
    /// position indexes in fields that the helper methods read, so one instance must not build two
    /// series at the same time.
    /// </summary>
    internal class ChartSeriesBuilder
    {
        private readonly Layout layout;
        private readonly bool isPreviewLayout;
        private readonly Containers<double> containers;
        private readonly SampleDataCollection sampleNames;
        private readonly IEnumerable<DataPointReference> flags;
        private int containerIndex;
        private int matrixIndex;
        private int positionIndex;
        public ChartSeriesBuilder(Layout layout, bool isPreviewLayout, Containers<double> containers, SampleDataCollection sampleNames, IEnumerable<DataPointReference> flags)
        {
            Layout checkedLayout;
            if ((checkedLayout = layout) == null) throw new ArgumentNullException("layout");
            this.layout = checkedLayout;
            this.isPreviewLayout = isPreviewLayout;
            this.containers = containers ?? throw new ArgumentNullException("containers");
            this.sampleNames = sampleNames;
            this.flags = flags ?? Enumerable.Empty<DataPointReference>();
        }

        private Layout Layout
        {
            get { return layout; }
        }
        private bool IsPreviewLayout
        {
            get { return isPreviewLayout; }
        }
        private Containers<double> Containers
        {
            get { return containers; }
        }
        private SampleDataCollection SampleNames
        {
            get { return sampleNames; }
        }


        private IEnumerable<DataPointReference> Flags
        {
            get { return flags; }
        }


        public ChartTypeDataSeries BuildSeries(int containerIndex, int matrixIndex, int positionIndex)
        {
            this.containerIndex = containerIndex;
            this.matrixIndex = matrixIndex;
            this.positionIndex = positionIndex;
            SampleInfo sampleInfo = Layout.GetLayoutPosition(this.containerIndex, this.positionIndex);
            // Unused layout positions get no series. A null return here is expected, and the
            // caller skips it.
            if (!sampleInfo.IsUsed)
            {
                return null;
            }
            IPosition position = GetPosition();
            return CreateSeries(sampleInfo, position);
        }
        private IPosition GetPosition()
        {
            return ((IMatrix)Containers[containerIndex][matrixIndex])[positionIndex];
        }
        private ChartTypeDataSeries CreateSeries(ISampleInfo sampleInfo, IPosition position)
        {
            ChartTypeDataSeriesPoint[] points = GetPoints(position).ToArray();
            if (!points.Any())
            {
                return null;
            }
            return CreateSeries(sampleInfo, points);
        }
        private ChartTypeDataSeries CreateSeries(ISampleInfo sampleInfo, ChartTypeDataSeriesPoint[] points)
        {
            // Position ids are looked up by one-based number, so position index 0 asks for id 1.
            string positionId = Layout.GetPositionId((uint)(positionIndex + 1));
            // Every series starts hidden, and ChartBuilder shows only the first one. In a preview
            // layout the tag is just the position id. Otherwise it is "sampleName,positionId".
            return new ChartTypeDataSeries { Point = points, Type = ChartTypeDataSeriesType.InputPoints, Hidden = true, HiddenSpecified = true, Name = ChartHelpers.GenerateSeriesName(PointType.Input, positionIndex + 1, 1, TextHolder.Text), Tags = IsPreviewLayout ? positionId : GetSampleName(sampleInfo) + "," + positionId, MatrixIndex = matrixIndex + 1, MatrixIndexSpecified = true, ContainerIndex = containerIndex + 1, ContainerIndexSpecified = true };
        }
        private IEnumerable<ChartTypeDataSeriesPoint> GetPoints(IPosition position)
        {
            return GetUnflaggedPoints(position);
        }
        private IEnumerable<ChartTypeDataSeriesPoint> GetUnflaggedPoints(IPosition position)
        {
            // A flagged position or one with no points gives an empty sequence. CreateSeries then
            // returns null, and the position gets no series.
            if (!position.HasPoints || position.IsFlagged)
            {
                return Enumerable.Empty<ChartTypeDataSeriesPoint>();
            }

            return position.AsEnumerable().SelectMany<PointBase, ChartTypeDataSeriesPoint>(CreatePoints);
        }
        private IEnumerable<ChartTypeDataSeriesPoint> CreatePoints<TPoint>(TPoint point, int pointIndex) where TPoint : PointBase
        {
            if (!point.IsEmptyOrNaN())
            {
                // The point index comes from SelectMany's indexed overload, so it counts empty and
                // NaN points too. Skipped points leave gaps, so the output X and PointIndex values
                // can jump, for example 1, 2, 4.
                return CreatePoint(point, pointIndex).AsArray();
            }

            return Enumerable.Empty<ChartTypeDataSeriesPoint>();
        }
        private ChartTypeDataSeriesPoint CreatePoint<TPoint>(TPoint point, int pointIndex) where TPoint : PointBase
        {
            Point1D<double> point1D = point as Point1D<double>;
            Point2D<double> point2D;
            ChartTypeDataSeriesPoint seriesPoint;
            if (point1D != null)
            {
                // A one-dimensional point has no X of its own, so X is the one-based point index.
                // For example, the third point is plotted at X = 3.
                seriesPoint = new ChartTypeDataSeriesPoint { X = pointIndex + 1, Y = point1D.Value, PointIndex = pointIndex + 1, PointIndexSpecified = true, FlaggedSpecified = true, Flagged = IsPointFlagged(pointIndex) };
            }
            else if ((point2D = (point as Point2D<double>)) != null)
            {
                seriesPoint = new ChartTypeDataSeriesPoint { X = point2D.X, Y = point2D.Y, PointIndex = pointIndex + 1, PointIndexSpecified = true, FlaggedSpecified = true, Flagged = IsPointFlagged(pointIndex) };
            }
            else
            {
                // Only double-valued 1D and 2D points can be charted. Any other point type stops
                // the whole chart build.
                throw new NotSupportedException(String.Format("{0} is not supported.", point.GetType()));
            }
            return seriesPoint;
        }
        private bool IsPointFlagged(int pointIndex)
        {
            // Flags use zero-based container, matrix, position and point indexes, the same ones
            // the loops use. The series and points get one-based copies of these indexes.
            return Flags.Any(flag => (flag.Container == containerIndex) && (flag.Matrix == matrixIndex) && (flag.Position == positionIndex) && (flag.Point == pointIndex));
        }

        private string GetSampleName(ISampleInfo sampleInfo)
        {
            // Sample names are keyed by the global sample for this container, not by the
            // position's sample info.
            ISampleInfo globalSample = Layout.GetGlobalSample(containerIndex, sampleInfo);
            string name;
            // With no sample name collection, or no entry for the global sample, the name falls
            // back to the layout's own sample name.
            if (SampleNames == null)
            {
                name = null;
            }
            else
            {
                name = SampleNames[globalSample];
            }
            return name ?? Layout.SampleName(sampleInfo);
        }
    }
}
