using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.DataImport;
using NormeRex.Factory;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using Xunit;
using static NormeRex.Data.Layout.LayoutDetails;
using EventDestinationType = NormeRex.Data.Roslyn.EventDestinationType;
using PlugInFactory = NormeRex.Factory.PlugInFactory;

namespace NormeRex.Tests
{
    /// <summary>
    /// The Cells and ParseCells import methods and the Event import method, found by
    /// ImportMethodProvider in the ImportMethods folder of the installation: a worksheet's cells imported, a
    /// delimited text file parsed into cells, and the files and data the methods refuse.
    /// </summary>
    public class ImportCellsAndEventTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-cells-" + Guid.NewGuid().ToString("N"));

        public ImportCellsAndEventTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The method as the program finds it: the built-in methods are compiled into the library, which the
        /// provider scans beside the installation's ImportMethods folder.
        /// </summary>
        private IImportMethod FindMethod(Data.Xml.ImportMethod wanted)
        {
            var storage = new MemoryStorage();
            ((IPrimitiveLocation)storage.Machine.MAD).SetString("InstallLocation", Path.Combine(_dir, "install"));
            var log = new TestLog();

            var provider = new ImportMethodProvider(new MADLocations(storage), new ProxyFactory(log), new PlugInFactory(), log);

            return provider.Create(provider[wanted]);
        }

        /// <summary>
        /// A plate of 4 x 2 wells, all holding unknowns, read as one endpoint matrix.
        /// </summary>
        private static SupportedMeasurements Plate(MatrixType type = MatrixType.Endpoint)
            => new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = type } }, 4, 2);

        private static NormeRex.Data.Layout.LayoutDetails.Layout PlateLayout()
        {
            // The unused type as UserLayoutExtensions declares it (a class Mono cannot load: it holds a WPF colour)
            var unused = new SampleType { Id = 1, Name = "Unused", Colour = "#FFFFFFFF" };
            var unknown = new SampleType { Id = 5, Name = "Unknown", Colour = "LimeGreen" };
            var container = new Container(Enumerable.Repeat(new SampleInfo(5, 1), 8));
            return new NormeRex.Data.Layout.LayoutDetails.Layout(new[] { unused, unknown }, 4, 2, new[] { container });
        }

        private string Workbook(string name)
        {
            var path = Path.Combine(_dir, name);
            using (var workbook = new ClosedXML.Excel.XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Reader");
                sheet.Cell("A1").Value = "Operator";
                sheet.Cell("B1").Value = "Ann";
                sheet.Cell("A3").Value = "OD 450";
                for (var i = 0; i < 8; i++)
                    sheet.Cell(4 + i / 4, 2 + i % 4).Value = 0.5 + i;
                workbook.SaveAs(path);
            }
            return path;
        }

        [Fact]
        public void ASheetNameInQuotesIsFoundByBothCellReaders()
        {
            var path = Path.Combine(_dir, "quoted.xlsx");
            using (var workbook = new ClosedXML.Excel.XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Plate Reader");
                sheet.Cell("B4").Value = 0.5;
                sheet.Cell("C4").Value = 1.5;
                workbook.SaveAs(path);
            }

            Assert.Equal(new[] { "0.5", "1.5" }, NormeRex.Data.Persistence.ImportCells.ImportCellsHelper.ImportCellsAsString(path, "'Plate Reader'!B4:C4"));
            using (var reader = new NormeRex.Data.Cells.ExcelReader(path))
            {
                Assert.Equal(new[] { "0.5", "1.5" }, reader.ReadCellsData("'Plate Reader'!B4:C4").ToArray());
            }
        }

        private static CellsReferences References(MatrixReferencesBase matrix)
            => new CellsReferences { Containers = new[] { new ContainerCellsReferences { Matrices = new[] { matrix } } } };

        private static double? Value(IImportResult result, int position)
        {
            var point = (NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[0][0][position][0];
            return point.HasValue ? point.Value : (double?)null;
        }

        [Fact]
        public void Cells_method_imports_the_selected_cells_of_a_worksheet()
        {
            var method = FindMethod(Data.Xml.ImportMethod.Cells);
            var settings = ImportMethodSettings.Cells(
                References(new GridMatrixReferences { NameReference = "Reader!A3", DataReference = "Reader!B4:E5" }),
                new[] { new ImportMeta { Name = "Operator", Selection = "Reader!B1" } });

            var result = method.Import(new TestFile(Workbook("plate.xlsx")), new TestContext(Plate(), PlateLayout(), settings));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(Data.Xml.ImportMethod.Cells, result.ImportedMethod);
            Assert.Equal(new double?[] { 0.5, 1.5, 2.5, 3.5, 4.5, 5.5, 6.5, 7.5 }, Enumerable.Range(0, 8).Select(p => Value(result, p)));
            Assert.Contains(result.MetaData, m => m.ShortName == "Operator" && m.Value == "Ann");
        }

        [Fact]
        public void Position_references_are_read_by_their_index()
        {
            // Positions without an index are dropped, and of two references to one position the first is read
            var references = new PositionsMatrixReferences
            {
                Positions = new[]
                {
                    new PositionCellsReference { Index = 5, IndexSpecified = true, Reference = "Reader!B4" },
                    new PositionCellsReference { Index = 0, IndexSpecified = true, Reference = "Reader!E5" },
                    new PositionCellsReference { Index = 5, IndexSpecified = true, Reference = "Reader!C4" },
                    new PositionCellsReference { Index = 7, Reference = "Reader!D4" },
                }
            };
            var context = new TestContext(Plate(), PlateLayout(), ImportMethodSettings.Cells(References(references), null));

            var result = new NormeRex.ImportMethods.Cells.Cells().Import(new TestFile(Workbook("positions.xlsx")), context);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new double?[] { 7.5, null, null, null, null, 0.5, null, null }, Enumerable.Range(0, 8).Select(p => Value(result, p)));
        }

        [Fact]
        public void Cells_method_refuses_readings_other_than_endpoints()
        {
            var context = new TestContext(Plate(MatrixType.Kinetics), PlateLayout(), ImportMethodSettings.CellsLegacy("Reader!B4:E5", null));

            var result = new NormeRex.ImportMethods.Cells.Cells().Import(new TestFile(Workbook("kinetics.xlsx")), context);

            Assert.False(result.Success);
            Assert.Equal("Support for custom import of the selected reading type is in development.", result.ErrorMessage.ToString());
        }

        [Fact]
        public void ParseCells_method_imports_a_delimited_text_file_as_cells()
        {
            var method = FindMethod(Data.Xml.ImportMethod.ParseCells);
            var path = Path.Combine(_dir, "reader.txt");
            File.WriteAllLines(path, new[] { "Reader export", "Results:", "0,5;1,5;;2,5;3,5", "4,5;5,5;6,5;7,5" });
            var parse = new ImportParseSettings { IgnoredText = "Results:", Delimiters = ";", DecimalSeparatorSymbol = "," };
            var settings = ImportMethodSettings.ParseCells(parse, References(new GridMatrixReferences { DataReference = "A2:D3" }), null);

            var result = method.Import(new TestFile(path), new TestContext(Plate(), PlateLayout(), settings));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(Data.Xml.ImportMethod.ParseCells, result.ImportedMethod);
            Assert.Equal(new double?[] { 0.5, 1.5, 2.5, 3.5, 4.5, 5.5, 6.5, 7.5 }, Enumerable.Range(0, 8).Select(p => Value(result, p)));
        }

        [Fact]
        public void ParseCells_method_refuses_a_file_without_its_start_text()
        {
            var path = Path.Combine(_dir, "other.txt");
            File.WriteAllLines(path, new[] { "Reader export", "0,5;1,5;2,5;3,5" });
            var parse = new ImportParseSettings { IgnoredText = "Results:", Delimiters = ";" };
            var settings = ImportMethodSettings.ParseCells(parse, References(new GridMatrixReferences { DataReference = "A1:D2" }), null);

            var result = new NormeRex.ImportMethods.Cells.ParseCells().Import(new TestFile(path), new TestContext(Plate(), PlateLayout(), settings));

            Assert.False(result.Success);
            Assert.StartsWith("The data in this file could not be processed because the text \"Results:\" could not be found in the file.",
                result.ErrorMessage.ToString());
        }

        /// <summary>
        /// The Event method is found beside the others; of its import only the refusal before its script runs can be
        /// followed here: the container it builds for the script (the Event method's Container) holds its licence stand-in
        /// (LicenseOperatorMock), an ILicenseValidator whose members take a WPF Window, which Mono cannot load. The
        /// import event script beneath it runs in PmcTextTests (ImportEventScriptParsesThePadTextOfItsFile).
        /// </summary>
        [Fact]
        public void Event_method_refuses_data_other_than_measurements()
        {
            var method = FindMethod(Data.Xml.ImportMethod.Event);
            var path = Path.Combine(_dir, "list.txt");
            File.WriteAllText(path, "1\n2\n3\n");
            var settings = ImportMethodSettings.Script(new EventConfig(EventDestinationType.Local, "", "", _dir, ""));

            var result = method.Import(new TestFile(path), new TestContext(Plate(), PlateLayout(), settings, DataType.ListNumeric));

            Assert.False(result.Success);
            Assert.Equal(Data.Xml.ImportMethod.Event, result.ImportedMethod);
            Assert.Equal("Event import method available only for measurements data type.", result.ErrorMessage.ToString());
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

        private class TestContext : IImportContext
        {
            public TestContext(SupportedMeasurements measurements, BaseLayout layout, ImportMethodSettings settings, DataType dataType = DataType.Measurements)
            {
                Measurements = measurements;
                Layout = layout;
                Settings = settings;
                DataType = dataType;
            }
            public DataType DataType { get; }
            public SupportedMeasurements Measurements { get; }
            public BaseLayout Layout { get; }
            public ImportMethodSettings Settings { get; }
            public ImportConfig ImportConfig => null;
            public IPrimitiveStorage Storage => null;
            public ILog Log { get; } = new TestLog();
        }

        /// <summary>
        /// Passed to the loader in the proxy's domain, so it is called back across domains.
        /// </summary>
        private class TestLog : MarshalByRefObject, ILog
        {
            public readonly List<string> Lines = new List<string>();
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) => Lines.Add(message);
            public void Debug(string message, Exception exception = null) => Lines.Add(message);
            public void Info(string message, Exception exception = null) => Lines.Add(message);
            public void Warn(string message, Exception exception = null) => Lines.Add(message);
            public void Error(string message, Exception exception = null) => Lines.Add(message);
            public void Fatal(string message, Exception exception = null) => Lines.Add(message);
        }
    }
}
