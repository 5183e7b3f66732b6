namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Xml;
    using Xunit;

    public class DataModelTests
    {
        [Fact]
        public void ProtocolFileIsWrittenAndReadBackThroughModelSerializer()
        {
            var protocol = new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "M1", Name = "Counts", Type = RawMatrixType.Kinetics } },
                Matrices = new[] { new MatrixSettings { Id = "M2" } },
            };
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                Assert.True(ModelSerializer.SerializeToFile(protocol, path));
                var read = ModelSerializer.DeserializeFile<MatrixTransformAnalysis>(path);

                var raw = Assert.Single(read.Raw);
                Assert.Equal(("M1", "Counts", RawMatrixType.Kinetics), (raw.Id, raw.Name, raw.Type));
                Assert.Equal("M2", Assert.Single(read.Matrices).Id);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ForeignXmlIsRefusedUnlessErrorsAreSuppressed()
        {
            const string foreign = "<Protocol xmlns=\"urn:other\" />";
            Assert.ThrowsAny<InvalidOperationException>(() => ModelSerializer.DeserializeString<MatrixTransformAnalysis>(foreign));
            Assert.Null(ModelSerializer.DeserializeString<MatrixTransformAnalysis>(foreign, true));
        }

        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" /><SampleType Id=\"2\" Name=\"Standard\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"2\"><LayoutPositions>" +
            "<LayoutPos Id=\"2\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"1\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        [Fact]
        public void SparsePlateLayoutPlacesSamplesByIdAndFillsTheRestUnused()
        {
            var userLayout = ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout);

            var layout = Assert.IsType<LayoutDetails.Layout>(userLayout.ToLayoutDetailsBase());
            var container = Assert.Single(layout.Containers);

            Assert.Equal(6, layout.NumPositions);
            Assert.Equal(new[] { 1, 4 }, container.GetPositions(new LayoutDetails.SampleInfo(2, 1)));
            Assert.Equal(4, container.GetSamples(LayoutDetails.UnusedType).Count);
            Assert.Equal(1, container.GetSampleCount(2));
        }

        [Fact]
        public void LayoutRefusesContainersOfTheWrongSize()
        {
            var container = new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(1, 0), 5));
            Assert.Throws<ArgumentException>(() => new LayoutDetails.Layout(new SampleType[0], 3, 2, new[] { container }));
        }

        [Fact]
        public void EachPlateGetsItsOwnFieldDataContainer()
        {
            var field = new Matrix { Id = "F1", Name = "Lot", Type = MatrixType.Field, FieldType = MatrixFieldType.Text };
            var measurements = new SupportedMeasurements(new[] { field }, 3, 2);
            var containers = FieldDataHelper.GenerateFieldDataContainers(measurements.FieldMatrices, 6, 2);

            Assert.True(containers.ResizeContainers(measurements, 4));

            // Four plates, four containers, four matrices: a plate's field data is its own.
            Assert.Equal(4, containers.Count);
            Assert.Equal(4, containers.Distinct().Count());
            Assert.Equal(4, containers.Select(c => c[0]).Distinct().Count());
        }

        [Fact]
        public void TranslatingAnExpressionThatNamesInfinityKeepsTheWholeExpression()
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;

            Assert.Equal("max(A1, Infinity)", ExpressionHelper.Translate("max(A1, Infinity)", invariant, invariant));
        }

        [Fact]
        public void RackLayoutExpandsReplicatesAndPadsTheLastRow()
        {
            var userLayout = new UserLayoutType
            {
                Type = LayoutType.Rack,
                TypeSpecified = true,
                SampleTypes = new SampleType[0],
                LayoutDimensions = new UserLayoutTypeLayoutDimensions { Width = 4 },
                GroupSequence = new UserLayoutTypeGroupSequence
                {
                    Items = new[]
                    {
                        new SampleGroupSequence { Sample = new[] { new SampleGroupSequenceSample { TypeId = 2, Group = 1, Replicates = 3 } } },
                        new SampleGroupSequence { Sample = new[] { new SampleGroupSequenceSample { TypeId = 3, Group = 1, Replicates = 2 } } },
                    },
                    ItemsElementName = new[] { ItemsChoiceType.Sample, ItemsChoiceType.DynamicSample },
                },
            };

            var rack = Assert.IsType<LayoutDetails.RackLayout>(userLayout.ToLayoutDetailsBase());

            Assert.Equal(8, rack.NumPositions);
            Assert.Equal(5, rack.NumPositionWithoutUnused);
            Assert.Equal(2, rack.Height);
            Assert.True(rack.Positions[3].IsDynamic && !rack.Positions[2].IsDynamic);
        }

        [Fact]
        public void ClonedChartSeriesIsEditedApartFromItsOriginal()
        {
            var series = new ChartTypeDataSeries
            {
                Appearance = new ChartTypeDataSeriesAppearance { LineColour = "Red" },
                Point = new[] { new ChartTypeDataSeriesPoint { X = 1, Y = 2 } },
            };
            var notified = 0;
            series.PropertyChanged += (s, e) => notified++;

            var clone = series.Clone();
            clone.Point[0].Flagged = true;
            clone.Appearance.LineColour = "Blue";
            clone.Name = "Copy";

            Assert.False(series.Point[0].Flagged);
            Assert.Equal("Red", series.Appearance.LineColour);
            Assert.Equal(0, notified);
        }

        [Fact]
        public void WritabilityCheckKeepsAnExistingFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, "results");
            try
            {
                TargetPathHelper.CheckFileCreation(path);

                Assert.Equal("results", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
