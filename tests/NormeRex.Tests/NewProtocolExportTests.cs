namespace NormeRex.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.PlugIns.Licensing;
    using Xunit;

    /// <summary>
    /// The New Protocol Wizard beneath its screens: the protocol its ExportSettings build from the chosen settings.
    /// </summary>
    public class NewProtocolExportTests
    {
        [Fact]
        public void ChosenMeasurementsAndPlateLayoutMakeTheProtocol()
        {
            var endpoint = new Matrix { Id = "OD450", Type = MatrixType.Endpoint, Units = "OD" };
            var kinetic = new Matrix { Id = "Kin", Type = MatrixType.Kinetics };
            var temperature = new Matrix { Id = "Temp", Type = MatrixType.Field, FieldType = MatrixFieldType.Numeric };
            var settings = Settings(new[] { endpoint, kinetic }, new[] { temperature });

            var protocol = CreateAssay(settings);

            Assert.Equal("ELISA", protocol.name);
            Assert.Equal(typeof(assay).Assembly.GetName().Version.ToString(), protocol.version);
            Assert.Equal(new[] { "Raw1", "Raw2", "Field1" }, protocol.Measurements.Select(m => m.Id));
            Assert.Equal("OD450", endpoint.Id); // the chosen matrices keep their Ids
            var plate = Assert.IsType<SimpleLayout>(protocol.Layouts.Items.Single());
            Assert.Equal("rawData/default.txt", plate.RawData);
            Assert.Equal("fieldData/default.txt", plate.FieldData);
            Assert.Null(protocol.logo); // the licence stand-in has no themeable applications
            Assert.False(protocol.containerSampleHandlingSpecified);

            var analysis = protocol.GetMTAConfiguration();
            Assert.Equal(new[] { RawMatrixType.Endpoint, RawMatrixType.Kinetics, RawMatrixType.Field }, analysis.Raw.Select(r => r.Type).ToArray());
            Assert.Equal(RawMatrixFieldType.Numeric, analysis.Raw[2].FieldType);
            Assert.Equal("OD", analysis.Matrices[0].Units);
            Assert.All(analysis.Matrices, m => Assert.False(m.ReportContents.IncludeInMatrixTablesSpecified));
            var table = Assert.IsType<SampleTableReport>(analysis.Report.Items.Single());
            Assert.True(table.IncludePositions);
            Assert.False(table.IncludeSampleNumbers);
        }

        [Fact]
        public void OverTheMatrixLimitsOnlyTheFirstNumericMatrixStaysInTheReport()
        {
            var settings = Settings(
                new[] { new Matrix { Type = MatrixType.Endpoint }, new Matrix { Type = MatrixType.Scan } },
                new[] { new Matrix { Type = MatrixType.Field, FieldType = MatrixFieldType.Sample } });
            Set(settings, "NumericalMatrixNumberExceedsLimit", true);
            Set(settings, "FieldMatrixNumberExceedsLimit", true);

            var matrices = CreateAssay(settings).GetMTAConfiguration().Matrices;

            Assert.Equal(new[] { "Raw1", "Raw2", "Field1" }, matrices.Select(m => m.Id));
            // An included matrix writes nothing (the analysis' default applies); an excluded one is written out as false.
            Assert.Equal(new[] { false, true, true }, matrices.Select(m => m.ReportContents.IncludeInSampleTablesSpecified));
            Assert.Equal(new[] { false, true, true }, matrices.Select(m => m.ReportContents.IncludeInMatrixTablesSpecified));
            Assert.All(matrices, m => Assert.False(m.ReportContents.IncludeInSampleTables));
        }

        [Fact]
        public void PlexContainersNameTheSampleTableSheetByAnalyte()
        {
            var settings = Settings(new[] { new Matrix { Type = MatrixType.Endpoint } }, null);
            Set(settings, "UsePlexContainers", true);

            var protocol = CreateAssay(settings);

            Assert.True(protocol.containerSampleHandlingSpecified);
            Assert.Equal(assayContainerSampleHandling.ByPlex, protocol.containerSampleHandling);
            var table = protocol.GetMTAConfiguration().Report.Items.Single();
            Assert.Equal("{AnalyteName}", table.SheetName);
            Assert.Equal("{AnalyteName}", table.Title);
            Assert.Equal("", Assert.IsType<SimpleLayout>(protocol.Layouts.Items.Single()).FieldData);
        }

        static readonly Type ExportSettingsType = typeof(assay).Assembly.GetType("ImportWizard.ExportSettings", true);

        static object Settings(Matrix[] measurements, Matrix[] fieldData)
        {
            var settings = Activator.CreateInstance(ExportSettingsType, new object[] { new NoFeatures() });
            var unknown = new SampleType { Id = 2, Name = "Unknown" };
            var container = new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(2, 1), 6));
            Set(settings, "Name", "ELISA");
            Set(settings, "Measurements", measurements.Select(m => new MatrixWithDetectionTechnology { Matrix = m }).ToArray());
            Set(settings, "FieldDataMatrices", fieldData);
            Set(settings, "Layout", new LayoutDetails.Layout(new[] { unknown }, 3, 2, new[] { container }));
            return settings;
        }

        static void Set(object settings, string property, object value) => ExportSettingsType.GetProperty(property).SetValue(settings, value);

        static assay CreateAssay(object settings) => (assay)ExportSettingsType.GetMethod("CreateAssay").Invoke(settings, null);

        sealed class NoFeatures : ILicenseFeatures
        {
            public bool HasFeature(Features featureId) => false;

            public bool HasFeature(string featureName) => false;
        }
    }
}
