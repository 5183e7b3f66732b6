namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The logic beneath the Analysis program's chart control (AnalysisControl; WPF, which Mono cannot
    /// load): the series the measurements chart is built from (ChartBuilder and ChartSeriesBuilder, one series a
    /// used layout position, read by the chart control as flaggable series of input points). The builders are internal,
    /// so the tests reach them by name.
    /// </summary>
    public class AnalysisChartTests
    {
        private static readonly Assembly Library = typeof(ChartTypeDataSeries).Assembly;

        // Positions 1, 2, 3 and 5 of six are used; 4 and 6 are not.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /><SampleType Id=\"3\" Name=\"Sample\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"4\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" />" +
            "<LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        private static LayoutDetails.Layout Layout()
        {
            return (LayoutDetails.Layout)ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout).ToLayoutDetailsBase();
        }

        private static ChartTypeData BuildChart(LayoutDetails.Layout layout, bool isPreview, Containers<double> containers, IEnumerable<DataPointReference> flags)
        {
            const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var seriesBuilder = Activator.CreateInstance(Library.GetType("Charting.ChartSeriesBuilder", true), Any, null,
                new object[] { layout, isPreview, containers, null, flags }, null);
            var chartBuilder = Activator.CreateInstance(Library.GetType("Charting.ChartBuilder", true), Any, null,
                new[] { seriesBuilder, containers }, null);
            return (ChartTypeData)chartBuilder.GetType().GetMethod("BuildChart").Invoke(chartBuilder, new object[] { 0, 0 });
        }

        [Fact]
        public void MeasurementsChartHasOneSeriesPerUsedPositionWithPoints()
        {
            var flaggedPosition = new Position1D<double>(new[] { 7.0 }) { IsFlagged = true };
            var matrix = new Matrix1D<double>(new[]
            {
                new Position1D<double>(new[] { 1.0, 2.0, 3.0 }),
                new Position1D<double>(new[] { 4.0, 5.0 }),
                flaggedPosition,
                new Position1D<double>(new[] { 8.0 }),
                new Position1D<double>(Enumerable.Empty<double>()),
                new Position1D<double>(new[] { 9.0 }),
            });
            var containers = new Containers<double>(new Container<double>(matrix));
            var layout = Layout();

            var chart = BuildChart(layout, false, containers, null);

            // Unused positions (4, 6), a flagged position (3) and one without points (5) get no series.
            Assert.Equal(2, chart.Series.Length);
            var first = chart.Series[0];
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, first.Point.Select(p => p.Y));
            Assert.Equal(ChartTypeDataSeriesType.InputPoints, first.Type);
            Assert.Equal(1, first.ContainerIndex);
            Assert.Equal(1, first.MatrixIndex);
            Assert.EndsWith("," + layout.GetPositionId(1u), first.Tags);
            // Only the first series is shown at first.
            Assert.False(first.Hidden);
            Assert.True(chart.Series[1].Hidden);
            Assert.Equal(new[] { 4.0, 5.0 }, chart.Series[1].Point.Select(p => p.Y));
        }

        [Fact]
        public void SeriesPointsTakeTheirIndexAsXAndTheFlagsOfTheirReferences()
        {
            var matrix = new Matrix1D<double>(new[] { new Position1D<double>(new[] { 1.0, double.NaN, 3.0, 4.0 }) });
            var containers = new Containers<double>(new Container<double>(matrix));
            var layout = Layout();
            // The fourth point of position 1 flagged (zero-based indexes); a flag of another matrix is not this chart's.
            var flags = new[] { new DataPointReference(0, 0, 0, 3), new DataPointReference(0, 1, 0, 0) };

            var chart = BuildChart(layout, true, containers, flags);

            var points = chart.Series.Single().Point;
            // A NaN point is left out but still counted: X and the point index are one-based positions in the
            // measurement (1, 3, 4).
            Assert.Equal(new[] { 1.0, 3.0, 4.0 }, points.Select(p => p.X));
            Assert.Equal(new[] { 1, 3, 4 }, points.Select(p => p.PointIndex));
            Assert.Equal(new[] { false, false, true }, points.Select(p => p.Flagged));
            // A preview layout tags the series with its position id alone.
            Assert.Equal(layout.GetPositionId(1u), chart.Series.Single().Tags);
        }
    }
}
