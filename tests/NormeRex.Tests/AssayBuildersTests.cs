using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using Xunit;

namespace NormeRex.Tests
{
    // The assay builders the New Protocol Wizard packs a protocol's default run details with:
    // AssayConfiguration (pad text and layout), TransformParametersBuilder (the transforms' table values),
    // AssayRunDetailsBuilder (the run record) and the sample table builders, read back through TableDataReader.
    public class AssayBuildersTests
    {
        // A 3 x 2 plate: a standard in two groups, then an unknown in three groups (the second in duplicate).
        private static assayLayouts Layouts() => new assayLayouts
        {
            Width = 3,
            Height = 2,
            SampleTypes = new[] { new SampleType { Id = 1, Name = "Standard" }, new SampleType { Id = 5, Name = "Unknown" } },
            Items = new object[] { new SimpleLayout { Value = "1,1,1,2,5,1,5,1,5,2,5,3" } },
        };

        private static SupportedMeasurements Measurements() =>
            new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 3, 2);

        private static ConfigParameters Parameters() => new ConfigParameters
        {
            LayoutDetails = Layouts(),
            DefaultRawData = "Plate 1\nAbsorbance\n0.1 0.2 0.3\n0.4 0.5 0.6\n",
        };

        [Fact]
        public void RunDetailsCarryTheTransformTablesBuiltForASmallAssay()
        {
            var configuration = AssayConfiguration.Create(Parameters(), Measurements());
            var sampleIds = ParamTableDetails.CreateSampleIds(new[] { 5 });

            var tables = new TransformParametersBuilder(configuration).Build(new ITransformParameterHeader[] { sampleIds });
            var runDetails = new AssayRunDetailsBuilder(configuration, tables).Build();

            Assert.Equal(new[] { "Unknown1", "Unknown2", "Unknown3" }, tables[sampleIds]);
            Assert.Equal("0", runDetails.Assay.ArrayTransNums);
            Assert.Equal(new[] { "Unknown1", "Unknown2", "Unknown3" }, new TableDataReader(runDetails).Read(sampleIds));
            var userData = runDetails.Assay.UserData;
            Assert.Equal(1, userData.RawData.NumPlates);
            Assert.Equal("Raw1", userData.RawData.MatrixNames.Single().Id);
            Assert.Contains("0.6", userData.RawData.Contents.Value);
            Assert.Equal(AssayRunDetailsAssayUserDataLayoutType.TextualStringMatrix, userData.Layout.Type);
            Assert.Equal("1,1,1,2,5,1,5,1,5,2,5,3", userData.Layout.Data);
            Assert.Same(configuration.Containers, runDetails.Containers);
            Assert.NotNull(runDetails.System.Date);

            var again = runDetails.Clone();
            Assert.Equal(new[] { "Unknown1", "Unknown2", "Unknown3" }, new TableDataReader(again).Read(sampleIds));
            Assert.Equal("1", again.Assay.UserData.Layout.UsersLayoutId);
        }

        [Fact]
        public void AParameterLayoutsDefaultValueIsReadTheSameOnAGermanMachine()
        {
            var configuration = AssayConfiguration.Create(Parameters(), Measurements());
            var volumes = new ParamLayoutDetails { Id = "V", Mode = assaySectionParamLayoutMode.Individuell, DefaultValue = "1.5" };
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var tables = new TransformParametersBuilder(configuration).Build(new ITransformParameterHeader[] { volumes });

                Assert.Contains("1.5", tables[volumes].Single());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SampleTableTakesTheEnteredValuesFirstAndNamesTheRestNumberingOnInEachContainer()
        {
            var layout = LayoutDetailsFactory.ToLayoutDetails(Layouts().GetUserLayout(0), 2);

            var table = new TableDataBuilder().Build(new SampleDataContextSlim(layout, 2), ParamTableDetails.CreateSampleIds(new[] { 5 }), new[] { "A-17" });

            Assert.Equal(new[] { "A-17", "Unknown2", "Unknown3", "Unknown4", "Unknown5", "Unknown6" }, table.Values);
            Assert.Equal(2, table.ColumnCount);
            Assert.Equal(1, table.SampleIndex);
        }

        [Fact]
        public void SampleTableWithoutEnteredValuesTakesItsSequenceForEachContextBuilt()
        {
            var layout = LayoutDetailsFactory.ToLayoutDetails(Layouts().GetUserLayout(0), 2);
            var details = ParamTableDetails.CreateSampleIds(new[] { 5 });
            details.Sequence.NameBase = "S";
            var builder = new TableDataBuilder();

            var onePlate = builder.Build(new SampleDataContextSlim(layout, 1), details);
            var twoPlates = builder.Build(new SampleDataContextSlim(layout, 2), details);

            Assert.Equal(new[] { "S1", "S2", "S3" }, onePlate.Values);
            Assert.Equal(new[] { "S1", "S2", "S3", "S4", "S5", "S6" }, twoPlates.Values);
        }

        [Fact]
        public void ReadingATableWhoseTransformNumberTheRunDetailsLackFails()
        {
            var runDetails = new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay { ArrayTransNums = "3", UserData = new AssayRunDetailsAssayUserData { TableData = new[] { "x" } } },
            };

            var reader = new TableDataReader(runDetails);

            Assert.Throws<AssayDataInvalidException>(() => reader.Read(ParamTableDetails.CreateSampleIds()));
        }
    }
}
