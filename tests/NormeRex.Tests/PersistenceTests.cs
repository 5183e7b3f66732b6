using System;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using Xunit;

namespace NormeRex.Tests
{
    // Protocol and results files written and read back by NormeRex.Data.Persistence's serializer;
    // an older report file migrated on load by its XmlMigrator.
    public class PersistenceTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "persist-" + Guid.NewGuid().ToString("N"));

        public PersistenceTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void ProtocolAndResultsSavedToFilesLoadBack()
        {
            var protocol = new assay { name = "ELISA", version = "2.1", Measurements = new[] { new Matrix { Id = "Raw", Name = "Absorbance", Type = MatrixType.Endpoint } } };
            protocol.SetMTAConfiguration(new MatrixTransformAnalysis { Raw = new[] { new RawMatrix { Id = "Raw1" } } });
            var results = new EvaluationResults { TransformOutputVariables = new[] { new EvaluationResultsVariable { ContainerIndex = 1, ReferenceName = "EC50", Value = 0.125 } } };
            var protocolPath = Path.Combine(_root, "ELISA.assay.xml");
            var resultsPath = Path.Combine(_root, "run1.evaluationresult.xml");

            Assert.True(NormeRexObjectSerializer.SerializeToFile(protocol, protocolPath));
            Assert.True(NormeRexObjectSerializer.SerializeToFile(results, resultsPath));
            var loadedProtocol = NormeRexObjectSerializer.DeserializeFile<assay>(protocolPath);
            var loadedResults = NormeRexObjectSerializer.DeserializeFile<EvaluationResults>(resultsPath);

            Assert.Equal("ELISA", loadedProtocol.name);
            Assert.Equal("2.1", loadedProtocol.version);
            Assert.Equal("Absorbance", loadedProtocol.Measurements.Single().Name);
            Assert.True(loadedProtocol.GetIsMTA());
            Assert.Equal("Raw1", loadedProtocol.GetMTAConfiguration().Raw.Single().Id);
            var variable = loadedResults.TransformOutputVariables.Single();
            Assert.Equal(Tuple.Create(1, "EC50", 0.125), Tuple.Create(variable.ContainerIndex, variable.ReferenceName, variable.Value));
        }

        [Fact]
        public void OlderReportFileIsMigratedOnLoad()
        {
            var reportPath = Path.Combine(_root, "run1.report.xml");
            File.WriteAllText(reportPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Report>\n" +
                "  <Chart><CustomizableChartType>DoseResponseCurves</CustomizableChartType></Chart>\n" +
                "  <Text Link=\"notes.html\" LinkDispalyText=\"Run notes\" />\n" +
                "</Report>\n");

            XmlMigrator.MigrateFile(reportPath);
            var report = NormeRexObjectSerializer.DeserializeFile<Report>(reportPath);

            var chart = report.Items.OfType<ReportChart>().Single();
            Assert.Equal(CustomizableChartType.DoseResponseCurves, chart.CustomizableChartType);
            Assert.Equal("Run notes", report.Items.OfType<ReportText>().Single().LinkDisplayText);
            Assert.DoesNotContain("xmlns=", XmlMigrator.RemoveReportDefaultNamespace(File.ReadAllText(reportPath)));
        }

        [Fact]
        public void MissingFileLoadsNothingAndDamagedFileFailsUnlessErrorsAreSuppressed()
        {
            var damaged = Path.Combine(_root, "damaged.assay.xml");
            File.WriteAllText(damaged, "<assay name=\"cut off");

            Assert.Null(NormeRexObjectSerializer.DeserializeFile<assay>(Path.Combine(_root, "none.assay.xml")));
            Assert.Throws<InvalidOperationException>(() => NormeRexObjectSerializer.DeserializeFile<assay>(damaged));
            Assert.Null(NormeRexObjectSerializer.DeserializeFile<assay>(damaged, true));
        }

        [Fact]
        public void SavingIntoAMissingFolderFailsAtOnceOrReportsFalseWhenSuppressed()
        {
            var path = Path.Combine(_root, "gone", "ELISA.assay.xml");

            Assert.Throws<DirectoryNotFoundException>(() => NormeRexObjectSerializer.SerializeToFile(new assay(), path));
            Assert.False(NormeRexObjectSerializer.SerializeToFile(new assay(), path, true));
        }
    }
}
