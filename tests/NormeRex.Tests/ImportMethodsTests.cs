using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using Xunit;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Tests
{
    /// <summary>
    /// The Custom import method finds the custom methods (Msd.txt, Msd.csv) among the formats the program
    /// ships (in the library), and imports through the one that accepts the file.
    /// </summary>
    public class ImportMethodsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-import-" + Guid.NewGuid().ToString("N"));

        public ImportMethodsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// A multiplex plate of one raw matrix, as the assay that receives the data holds it.
        /// </summary>
        private static IImportResult Import(string path, MatrixType matrixType)
        {
            var measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Type = matrixType } }, 12, 8, usePlexContainers: true);
            var method = new NormeRex.ImportMethods.Custom.Custom();
            return method.Import(new TestFile(path), new TestContext(measurements));
        }

        private string Write(string name, params string[] lines)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private static double Value(IImportResult result, int container, int position)
            => ((NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[container][0][position][0]).Value;

        [Fact]
        public void MsdText_plate_file_is_imported_per_analyte()
        {
            var path = Write("plate.txt",
                "FileName: plate.txt", "Stack ID: S1", "Spot: 1", "Type: 96 Multi-Spot 2", "Operator: Ann",
                "==========Data", "Replicate 1",
                "A 1 2 3 4 5 6 7 8 9 10 11 12", "  21 22 23 24 25 26 27 28 29 30 31 32",
                "B 13 14", "  4.1E+01 42", " \t",
                "==========");

            var result = Import(path, MatrixType.Raw);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(2, result.ImportedData.NumContainers);
            Assert.Equal(96, result.ImportedData.NumPositions);
            Assert.Equal(1, Value(result, 0, 0));
            Assert.Equal(32, Value(result, 1, 11));
            Assert.Equal(13, Value(result, 0, 12));
            Assert.Equal(41, Value(result, 1, 12));
            Assert.Contains(result.MetaData, m => m.ShortName == "Operator" && m.Value.Trim() == "Ann");
        }

        [Fact]
        public void MsdCsv_file_is_imported_one_plate_per_assay()
        {
            var path = Write("run.csv",
                "RUN-7",
                "Sample,Assay,Well,Dilution,Concentration,Signal,Mean,CV,Calc. Concentration,Calc. Conc. Mean,Calc. Conc. CV",
                "S1,IL-6,A01,1,0,150,,,,,",
                "S2,IL-6,B03,1,0,275,,,,,",
                "S1,TNF,A01,1,0,88,,,,,");

            var result = Import(path, MatrixType.Float_and_String);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "IL-6", "TNF" }, result.ContainerIDs);
            Assert.Equal(150, Value(result, 0, 0));
            Assert.Equal(275, Value(result, 0, 14));
            Assert.Equal(88, Value(result, 1, 0));
            Assert.Contains(result.MetaData, m => m.ShortName == "RunID" && m.Value == "RUN-7");
        }

        [Fact]
        public void Malformed_files_are_refused()
        {
            // Msd.txt: the mandatory lines make it the method's file, but its type line is missing
            var text = Import(Write("bad.txt", "FileName: bad.txt", "Stack ID: S1", "Spot: 1", "==========Data", "x", "A 1 2"), MatrixType.Raw);
            Assert.False(text.Success);
            Assert.Contains("The measurements type description is not recognized.", text.ErrorMessage.ToString());

            // Msd.csv: a header other than the method's own, so no custom method takes the file
            var csv = Import(Write("bad.csv", "RUN-7", "Sample,Well,Signal", "S1,A01,150"), MatrixType.Float_and_String);
            Assert.False(csv.Success);
            Assert.IsType<NoImportMethodsFoundImportResult>(csv);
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
            public TestContext(SupportedMeasurements measurements) => Measurements = measurements;
            public DataType DataType => DataType.Measurements;
            public SupportedMeasurements Measurements { get; }
            public BaseLayout Layout => null;
            public ImportMethodSettings Settings => null;
            public ImportConfig ImportConfig => null;
            public IPrimitiveStorage Storage => null;
            public ILog Log { get; } = new TestLog();
        }

        private class TestLog : ILog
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
