using System;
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
    /// Dalsalix xPONENT and EnSight 2.0 files imported through the Custom
    /// method, which finds the format's method under the file name the import settings give (the format as shipped;
    /// the library holds it), as the program does. The three Wizard2Xml methods (CPM, SpectralCPM, All) are imported in
    /// ImportFormatsTests.
    /// </summary>
    public class ImportFormats3Tests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-formats3-" + Guid.NewGuid().ToString("N"));

        public ImportFormats3Tests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The name a protocol gives the format's method: the file the format was shipped as ("Tecan.dll" for the methods of
        /// NormeRex.ImportMethods.Custom.Tecan), under which the Custom method finds it in the library.
        /// </summary>
        private static string PlugIn(Type method) => method.Namespace.Substring("NormeRex.ImportMethods.Custom.".Length) + ".dll";

        /// <summary>A new protocol (no layout yet) takes the measurements that the file brings.</summary>
        private static IImportResult Import(Type method, string path, bool multiplex = false)
        {
            var context = new TestContext(new SupportedMeasurements(new Matrix[0], 0, 0, multiplex), ImportMethodSettings.Custom(PlugIn(method)));
            return new NormeRex.ImportMethods.Custom.Custom().Import(new TestFile(path), context);
        }

        private string Write(string name, params string[] lines)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private static double Value(IImportResult result, int container, int matrix, int position)
            => ((NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[container][matrix][position][0]).Value;

        private static string[] Names(IImportResult result) => result.ImportedData.NamesOfMatrices.ToArray();

        /// <summary>xPONENT export: Program/Build/Date lines, the plate line, then the median block (location "n(1,Well)").</summary>
        private string XponentFile(string name, string lastTitle) => Write(name,
            "\"Program\",\"xPONENT\"", "\"Build\",\"4.2\"", "\"Date\",\"06/27/2024\"", "",
            "\"ProtocolPlate\",\"Name\",\"Plate\",\"Type\",\"96\"", "",
            "\"DataType:\",\"Median\"",
            $"\"Location\",\"Sample\",\"IL-6\",\"TNF\",\"{lastTitle}\"",
            "\"1(1,A1)\",\"Unknown1\",\"100\",\"200\",\"50\"",
            "\"2(1,B2)\",\"Unknown2\",\"300\",\"NaN\",\"60\"",
            "");

        [Fact]
        public void Dalsalixxponent_median_block_is_imported_one_plate_per_analyte()
        {
            var method = typeof(NormeRex.ImportMethods.Custom.Dalsalixxponent.Dalsalixxponent);

            var result = Import(method, XponentFile("xponent.csv", "Total Events"), multiplex: true);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "IL-6", "TNF" }, result.ContainerIDs);
            Assert.Equal(new[] { "Median" }, Names(result));
            Assert.Equal(100, Value(result, 0, 0, 0));
            Assert.Equal(300, Value(result, 0, 0, 13));
            Assert.Equal(200, Value(result, 1, 0, 0));
            Assert.False(result.ImportedData[1][0][13].HasPoints);

            // a median block whose titles lack the events column: the parser refuses the file
            Assert.IsType<NoImportMethodsFoundImportResult>(Import(method, XponentFile("bad.csv", "Notes"), multiplex: true));
        }

        private static string EnSightPoint(int n, string well, string element, string value) =>
            $"<dp{n} wellId=\"{well}\" plateBC=\"BC-3\" plateIteration=\"1\" iteration=\"1\" time=\"0\"><{element} isPrimaryResult=\"true\">{value}</{element}></dp{n}>";

        /// <summary>EnSight 2.0 export: an absorbance and a luminescence endpoint on a 96-well plate, one screen.</summary>
        private string EnSight20File(string name, string screen) => Write(name,
            "<export version=\"2.0.0\"><protocol guid=\"p-2\" name=\"Viability\" owner=\"ann\">",
            "<plateType name=\"96 Standard\" /><plateMap wellsX=\"12\" wellsY=\"8\" />",
            $"{screen}<measurementData>",
            "<operationData operationName=\"Abs\" technologyAbreviation=\"ABS\">" + EnSightPoint(1, "A1", "absorbance", "0.25") + EnSightPoint(2, "B2", "absorbance", "1.5") + "</operationData>",
            "<operationData operationName=\"Glow\" technologyAbreviation=\"LUM\">" + EnSightPoint(1, "A1", "luminescence", "300") + "</operationData>",
            "</measurementData></screen></protocol></export>");

        [Fact]
        public void EnSight20_export_is_imported_one_matrix_an_operation()
        {
            var method = typeof(NormeRex.ImportMethods.Custom.EnSight20.EnSight);

            var result = Import(method, EnSight20File("ensight.xml", "<screen guid=\"s-1\">"));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "Abs", "Glow" }, Names(result));
            Assert.Equal(0.25, Value(result, 0, 0, 0));
            Assert.Equal(1.5, Value(result, 0, 0, 13));
            Assert.Equal(300, Value(result, 0, 1, 0));
            Assert.Contains(result.MetaData, m => m.ShortName == "PlateBarcode" && m.Value == "BC-3");
            Assert.Contains(result.MetaData, m => m.ShortName == "Technologies" && m.Value == "Absorbance, Luminescence (Endpoint)");

            // a screen without its guid: the method's own message comes back
            var bad = Import(method, EnSight20File("bad.xml", "<screen>"));
            Assert.False(bad.Success);
            Assert.Equal("Error", bad.ErrorMessage.ToString());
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

        /// <summary>The machine settings stand in memory (xPONENT reads its decimal separator there; none is set).</summary>
        private class TestContext : IImportContext
        {
            public TestContext(SupportedMeasurements measurements, ImportMethodSettings settings)
            {
                Measurements = measurements;
                Settings = settings;
            }

            public DataType DataType => DataType.Measurements;
            public SupportedMeasurements Measurements { get; }
            public BaseLayout Layout => null;
            public ImportMethodSettings Settings { get; }
            public ImportConfig ImportConfig => null;
            public IPrimitiveStorage Storage { get; } = new MemoryStorage();
            public ILog Log { get; } = new TestLog();
        }

        private class TestLog : ILog
        {
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) { }
            public void Debug(string message, Exception exception = null) { }
            public void Info(string message, Exception exception = null) { }
            public void Warn(string message, Exception exception = null) { }
            public void Error(string message, Exception exception = null) { }
            public void Fatal(string message, Exception exception = null) { }
        }
    }
}
