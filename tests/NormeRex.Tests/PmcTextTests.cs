using System;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Layout;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Logging;
using NormeRex.ImportMethods.Custom.VictorNivoXlsx;
using NormeRex.ImportMethods.Direct;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events;
using NormeRex.Scripting.Events.EventModelParameters;
using NormeRex.Scripting.Events.EventModels;
using Xunit;

namespace NormeRex.Tests
{
    // Pad text (the plate reader's text pasted into the pad) parsed by PmcExtensions.Parse into PMC
    // containers and formatted back by PmcExtensions.Format; the waiters that read pad text through it.
    public class PmcTextTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pmctext-" + Guid.NewGuid().ToString("N"));

        public PmcTextTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        private static SupportedMeasurements EndpointAndKinetic()
        {
            return new SupportedMeasurements(new[]
            {
                new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint },
                new Matrix { Id = "Raw2", Name = "Kinetic read", Type = MatrixType.Kinetics },
            }, 3, 2);
        }

        private const string TwoPlates =
            "Plate 1\n" +
            "Absorbance\n" +
            "0.125 0.25 0.5\n" +
            "1 - 2.75\n" +
            "Kinetic read\n" +
            "A1 1.5 2.5 3.5\n" +
            "B3 4 5 6\n" +
            "Plate 2\n" +
            "Absorbance\n" +
            "10 20 30\n" +
            "40 50 60\n" +
            "Kinetic read\n" +
            "A2 7 8\n";

        [Fact]
        public void PadTextParsesIntoContainersAndFormatsBack()
        {
            var containers = PmcExtensions.Parse(TwoPlates, EndpointAndKinetic(), (LayoutDetails.BaseLayout)null);

            Assert.Equal(2, containers.Count);
            Assert.Equal(new[] { "Absorbance", "Kinetic read" }, containers.NamesOfMatrices);
            var endpoint = (Matrix1D<double>)containers[0][0];
            Assert.Equal(6, endpoint.NumPositions);
            Assert.Equal(0.25, endpoint[1][0].Value);
            Assert.False(endpoint[4][0].HasValue);
            Assert.Equal(2.75, endpoint[5][0].Value);
            var kinetic = (Matrix1D<double>)containers[0][1];
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, kinetic[0].Select(p => p.Value));
            Assert.Equal(new[] { 4.0, 5, 6 }, kinetic[5].Select(p => p.Value));
            Assert.Empty(kinetic[1]);
            Assert.Equal(new[] { 7.0, 8 }, ((Matrix1D<double>)containers[1][1])[1].Select(p => p.Value));

            var text = containers.Format(EndpointAndKinetic());

            Assert.Equal(TwoPlates.Trim(), text.Replace("\r\n", "\n"));
            var again = PmcExtensions.Parse(text, EndpointAndKinetic(), (LayoutDetails.BaseLayout)null);
            Assert.Equal(containers.NamesOfMatrices, again.NamesOfMatrices);
            Assert.Equal(60.0, ((Matrix1D<double>)again[1][0])[5][0].Value);
        }

        [Fact]
        public void ScanTextWithItsIndicesHeaderRoundTrips()
        {
            // A scan: the header gives the grid of X and Y indices (a count, a range), each well row one value a grid cell
            var scan = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Name = "Scan", Type = MatrixType.Scan } }, 2, 1);
            const string text = "Indices X:3;Y:0.5:+0.5:3;Units:mm\nA1 1 2 3 4 5 6 7 8 9\nA2 - 2 3 4 5 6 7 8 9.5";

            var containers = PmcExtensions.Parse(text, scan, (LayoutDetails.BaseLayout)null);

            var matrix = (Matrix3D<double>)containers[0][0];
            Assert.Equal("mm", matrix.PositionUnits);
            Assert.Equal(Tuple.Create(3.0, 1.5, 9.5), Tuple.Create(matrix[1][8].X, matrix[1][8].Y, matrix[1][8].Z));
            Assert.False(matrix[1][0].HasValue);
            Assert.Equal(text, containers.Format(scan).Replace("\r\n", "\n"));
        }

        [Fact]
        public void FieldTextParsesAndFormatsBack()
        {
            // Field data: a name line, then a well id and its value a line; a numeric field's values are read as numbers
            var fields = new SupportedMeasurements(new[]
            {
                new Matrix { Id = "Field1", Name = "Operator", Type = MatrixType.Field, FieldType = MatrixFieldType.String },
                new Matrix { Id = "Field2", Name = "Temperature", Type = MatrixType.Field, FieldType = MatrixFieldType.Numeric },
            }, 3, 2);

            var containers = PmcFieldDataParser.Parse("Operator\nA1 Anna B.\nTemperature\nA1 1,5\nB2 37", fields);

            Assert.Equal(new[] { "Operator", "Temperature" }, containers.NamesOfMatrices);
            Assert.Equal("1.5", ((Matrix1D<string>)containers[0][1])[0][0].Value);
            Assert.Equal("Operator\nA1 Anna B.\nTemperature\nA1 1.50000\nB2 37.0000", containers.Format(fields).Replace("\r\n", "\n"));

            // A tab after the well id separates it from the value as well
            var tabbed = PmcFieldDataParser.Parse("Operator\nA1\tAnna\nB2\tBen\nTemperature\nA1\t37", fields);
            Assert.Equal("Anna", ((Matrix1D<string>)tabbed[0][0])[0][0].Value);
            Assert.Equal("Ben", ((Matrix1D<string>)tabbed[0][0])[4][0].Value);
        }

        [Fact]
        public void EachPlateOfTheTextIsPlacedOnItsOwnLayoutContainer()
        {
            // The first container uses only its first two wells, the second all six
            var sampleTypes = new[] { new SampleType { Id = 1, Name = "Unused", Colour = "#FFFFFFFF" }, new SampleType { Id = 5, Name = "Unknown", Colour = "LimeGreen" } };
            var sparse = new LayoutDetails.Container(Enumerable.Range(0, 6).Select(i => new LayoutDetails.SampleInfo(i < 2 ? 5 : 1, i < 2 ? 1 : 0)));
            var full = new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(5, 1), 6));
            var layout = new LayoutDetails.Layout(sampleTypes, 3, 2, new[] { sparse, full }, true);
            var absorbance = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 3, 2);

            var containers = PmcExtensions.Parse("Plate 1\nAbsorbance\n7 8\nPlate 2\nAbsorbance\n1 2 3\n4 5 6".Split('\n'), absorbance, layout);

            var first = (Matrix1D<double>)containers[0][0];
            Assert.Equal(new[] { 7.0, 8.0 }, new[] { first[0][0].Value, first[1][0].Value });
            Assert.Equal(6.0, ((Matrix1D<double>)containers[1][0])[5][0].Value);
        }

        [Fact]
        public void MalformedPadTextIsRefused()
        {
            // A garbled value line is read as the name of a third matrix, which the first plate does not have
            var text = TwoPlates.Replace("10 20 30", "10 2O 30");

            var error = Assert.Throws<PmcParserException>(() => PmcExtensions.Parse(text, EndpointAndKinetic(), (LayoutDetails.BaseLayout)null));

            Assert.Equal("The input does not contain a valid data. Every plate must contain the same count of matrices!", error.Message);
        }

        [Fact]
        public void AShortPlateIsRefusedWithTheValueCountOfItsOwnPlateSize()
        {
            var sampleTypes = new[] { new SampleType { Id = 5, Name = "Unknown", Colour = "LimeGreen" } };
            string refusal(int width, int height)
            {
                var layout = new LayoutDetails.Layout(sampleTypes, width, height, new[] { new LayoutDetails.Container(Enumerable.Repeat(new LayoutDetails.SampleInfo(5, 1), width * height)) }, true);
                var absorbance = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, width, height);
                return Assert.Throws<PmcParserException>(() => PmcExtensions.Parse("Absorbance\n1 2 3", absorbance, layout)).Message;
            }

            Assert.EndsWith("The raw data should contain 6 numerical values separated by spaces.", refusal(3, 2));
            Assert.EndsWith("The raw data should contain 4 numerical values separated by spaces.", refusal(2, 2));
        }

        [Fact]
        public void ImportEventScriptParsesThePadTextOfItsFile()
        {
            // The protocol's ImportMeasurements event script turns the imported file into containers
            var dataPath = Path.Combine(_root, "plate.txt");
            File.WriteAllText(dataPath, TwoPlates);
            var scriptPath = Path.Combine(_root, "ImportMeasurements.script.xml");
            File.WriteAllText(scriptPath, "<Script xmlns:b=\"http://schemas.example/ScriptBase\"><b:Code>" +
                "Import.ImportResult = new NormeRex.PlugIns.Scripts.EventImportResult(Import.Measurements, Import.ParsePadData(System.IO.File.ReadAllText(Import.FilePath)));" +
                "</b:Code></Script>");
            var container = new DependencyContainer();
            ILog log = new Log();
            container.RegisterInstance<IScriptFolderData>(new ScriptFolder(scriptPath));
            container.RegisterInstance<INormeRexDesktopLocations>(new Locations(_root));
            container.RegisterInstance(log);
            var parameters = new ImportMeasurementsParameters { File = new TestFile(dataPath), Measurements = EndpointAndKinetic(), EventType = NormeRex.Data.Roslyn.EventType.ImportMeasurements };

            var results = new ScriptCodeExecutor(container, false).Execute<ImportMeasurementsEventModel>(parameters);

            var local = results.LocalResult;
            Assert.True(local.Success, local.Exception?.ToString());
            var imported = ((ImportMeasurementsEventModel)local.Globals).Import.ImportResult;
            Assert.True(imported.Success);
            Assert.Equal(new[] { "Absorbance", "Kinetic read" }, imported.Containers.NamesOfMatrices);
            Assert.Equal(40.0, ((Matrix1D<double>)imported.Containers[1][0])[3][0].Value);
        }

        [Fact]
        public void DirectImportMethodImportsARawTextFile()
        {
            // The "Split and Parse" import method reads the file's lines as pad text for the protocol's measurements
            var path = Path.Combine(_root, "reader.txt");
            File.WriteAllText(path, TwoPlates.Replace("\n", "\r\n"));

            var result = new Direct().Import(new TestFile(path), new TestContext(EndpointAndKinetic()));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(DataType.Measurements, result.ImportedType);
            Assert.Equal(2, result.ImportedData.Count);
            Assert.Equal(new[] { "Absorbance", "Kinetic read" }, result.ImportedData.NamesOfMatrices);
            Assert.Equal(new[] { MatrixType.Endpoint, MatrixType.Kinetics }, result.Measurements.Matrices.Select(m => m.Type).ToArray());
            Assert.Equal(new[] { 4.0, 5, 6 }, ((Matrix1D<double>)result.ImportedData[0][1])[5].Select(p => p.Value));
        }

        [Fact]
        public void VictorNivoWellKineticsAreReadThroughThePadTextParser()
        {
            // A Victor Nivo export's well kinetics (time;value pairs per well) become pad text read by the pad text parser
            var path = Path.Combine(_root, "nivo.xlsx");
            using (var workbook = new ClosedXML.Excel.XLWorkbook())
            {
                Rows(workbook.AddWorksheet("Parameters"), new[] { "Parameters" }, new[] { "PLATE FORMAT", "6 wells (2x3)" });
                Rows(workbook.AddWorksheet("Well results"), new[] { "Well results" }, new[] { "Plate", "1" }, new[] { "Barcode", "PL-1" },
                    new[] { "1 OPERATION", "ABS-Well Kinetics" }, new[] { "TEMPERATURE", "25" }, new[] { "Abs 450" },
                    new[] { "Well", "Time", "0", "30", "60" }, new[] { "A1", "", "0.1", "0.2", "0.3" }, new[] { "B3", "", "1.5", "2.5", "3.5" });
                workbook.SaveAs(path);
            }

            var result = new VictorNivoXlsx().Import(new TestFile(path), new TestContext(null));

            Assert.True(result.Success, result.ErrorMessage);
            var matrix = Assert.Single(result.Measurements.Matrices);
            Assert.Equal(Tuple.Create(MatrixType.Kinetics, "Abs 450", 3, 2), Tuple.Create(matrix.Type, matrix.Name, result.Measurements.Width, result.Measurements.Height));
            Assert.Equal(new[] { "PL-1" }, result.ContainerIDs);
            var kinetics = (Matrix2D<double>)result.ImportedData[0][0];
            Assert.Equal(6, kinetics.NumPositions);
            Assert.Equal(new[] { 0.0, 30, 60 }, kinetics[5].Select(p => p.X));
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, kinetics[5].Select(p => p.Y));
            Assert.Empty(kinetics[1]);
        }

        [Fact]
        public void VictorNivoOperationWithoutDataRowsIsRefused()
        {
            // The Victor Nivo well sheet's operation has its name row but no data rows after it.
            var path = Path.Combine(_root, "nivo-cut.xlsx");
            using (var workbook = new ClosedXML.Excel.XLWorkbook())
            {
                Rows(workbook.AddWorksheet("Parameters"), new[] { "Parameters" }, new[] { "PLATE FORMAT", "6 wells (2x3)" });
                Rows(workbook.AddWorksheet("Well results"), new[] { "Well results" }, new[] { "Plate", "1" }, new[] { "Barcode", "PL-1" },
                    new[] { "1 OPERATION", "ABS-Well Kinetics" }, new[] { "TEMPERATURE", "25" }, new[] { "Abs 600" });
                workbook.SaveAs(path);
            }

            var import = System.Threading.Tasks.Task.Run(() => new VictorNivoXlsx().Import(new TestFile(path), new TestContext(null)));

            var error = Record.Exception(() => import.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal("Each matrix definition must be followed by the data.", error?.InnerException?.Message);
        }

        private static void Rows(ClosedXML.Excel.IXLWorksheet sheet, params string[][] rows)
        {
            for (var r = 0; r < rows.Length; r++)
                for (var c = 0; c < rows[r].Length; c++)
                    if (rows[r][c].Length > 0) sheet.Cell(r + 1, c + 1).SetValue(rows[r][c]);
        }

        private class TestContext : IImportContext
        {
            public TestContext(SupportedMeasurements measurements) => Measurements = measurements;
            public DataType DataType => DataType.Measurements;
            public SupportedMeasurements Measurements { get; }
            public LayoutDetails.BaseLayout Layout => null;
            public ImportMethodSettings Settings => null;
            public ImportConfig ImportConfig => null;
            public IPrimitiveStorage Storage => null;
            public ILog Log { get; } = new Log();
        }

        private class TestFile : IImportFile
        {
            public TestFile(string path) => Path = path;
            public string Path { get; }
            public string MainFileName => System.IO.Path.GetFileName(Path);
            public DateTime CreatedDate => File.GetCreationTime(Path);
            public DateTime ModifiedDate => File.GetLastWriteTime(Path);
            public bool Exists => File.Exists(Path);
            public Stream OpenRead() => File.OpenRead(Path);
            public IFile WriteTo(IFolder folder) => throw new NotSupportedException();
        }

        private class ScriptFolder : IScriptFolderData
        {
            public ScriptFolder(string localScript) => ScriptFilePaths = new[] { localScript };
            public string[] ScriptFilePaths { get; }
            public string[] GlobalScriptFilePaths => new string[0];
            public string LocalEventScriptsFolder => null;
            public string GlobalEventScriptsFolder => null;
            public string LocalAssembliesFolder => null;
            public string ScriptLogsFile => null;
            public event EventHandler PathsUpdated;
        }

        private class Locations : INormeRexDesktopLocations
        {
            public Locations(string installationFolder) => InstallationFolder = installationFolder;
            public string CommonAppData => null;
            public string InstallationFolder { get; }
            public string LocalAppData => null;
            public string AssayDataConfigFilePath => null;
            public string ExplorerAppPath => null;
            public string AnalysisAppPath => null;
            public string AnalysisLauncherAppPath => null;
            public string LayoutEditorAppPath => null;
            public string SecurityBackupAppPath => null;
            public string SecurityWizardAppPath => null;
            public string SecuritySummaryAppPath => null;
            public string SecurityManagementAppPath => null;
            public string ProtocolEditorAppPath => null;
            public string ExportMethodsFolderPath => null;
            public string ImportMethodsFolderPath => null;
            public string PrecannedDataFolder => null;
            public string WocFolder => null;
            public string HelpFolder => null;
            public string PluginsFolder => null;
        }
    }
}
