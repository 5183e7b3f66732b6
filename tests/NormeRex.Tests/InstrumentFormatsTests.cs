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
    /// Instrument files imported through the Custom method, which finds the format's
    /// method among the formats the program ships (in the library).
    /// </summary>
    public class InstrumentFormatsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-formats-" + Guid.NewGuid().ToString("N"));

        public InstrumentFormatsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private static IImportResult Import(string path, SupportedMeasurements measurements)
            => new NormeRex.ImportMethods.Custom.Custom().Import(new TestFile(path), new TestContext(measurements));

        private string Write(string name, IEnumerable<string> lines)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private static double Value(IImportResult result, int matrix, int position)
            => ((NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[0][matrix][position][0]).Value;

        /// <summary>SELVOVAN csv: the plate of each channel, rows labelled A..H, its value in the first cell after the label.</summary>
        private static IEnumerable<string> SelvovanPlate(string channel, double offset)
        {
            yield return channel;
            yield return "";
            yield return "Row 1-12";
            foreach (var row in "ABCDEFGH")
                yield return row + " " + string.Join(",", Enumerable.Range(1, 12).Select(c => (offset + (row - 'A') * 12 + c).ToString()));
            yield return "";
        }

        [Fact]
        public void Selvovan_dual_wavelength_file_is_imported_as_two_endpoint_matrices()
        {
            var lines = new[] { "SELVOVAN", "Plate 1", "", "No. of Channels / Multichromatics: 2", "No. of Cycles: 1" }
                .Concat(SelvovanPlate("Wavelength: 450nm", 0)).Concat(SelvovanPlate("Wavelength: 600nm", 1000));
            var measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Type = MatrixType.Endpoint }, new Matrix { Id = "Raw2", Type = MatrixType.Endpoint } }, 12, 8, false, false);

            var result = Import(Write("selvovan.csv", lines), measurements);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(96, result.ImportedData.NumPositions);
            Assert.Equal(1, Value(result, 0, 0));
            Assert.Equal(96, Value(result, 0, 95));
            Assert.Equal(1013, Value(result, 1, 12));

            // no channel line: not a SELVOVAN file, so no custom method takes it
            var bad = Import(Write("bad.csv", new[] { "SELVOVAN", "Plate 1", "", "Channels: 2", "No. of Cycles: 1" }.Concat(SelvovanPlate("Wavelength: 450nm", 0))), measurements);
            Assert.False(bad.Success);
            Assert.IsType<NoImportMethodsFoundImportResult>(bad);
        }

        [Fact]
        public void Selvovan_file_of_three_wavelengths_is_imported_as_a_spectral_matrix()
        {
            var lines = new[] { "SELVOVAN", "Plate 1", "", "No. of Channels / Multichromatics: 3", "No. of Cycles: 1" }
                .Concat(SelvovanPlate("Wavelength: 450nm", 0)).Concat(SelvovanPlate("Wavelength: 500nm", 1000)).Concat(SelvovanPlate("Wavelength: 600nm", 2000));
            var measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw", Type = MatrixType.Spectral } }, 12, 8, false, false);

            var result = Import(Write("selvovan.csv", lines), measurements);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(MatrixType.Spectral, result.Measurements.Matrices.Single().Type);
            Assert.Equal(new[] { 450.0, 500, 600 }, ((NormeRex.Data.Pmc.Matrix2D<double>)result.ImportedData[0][0])[0].Select(p => p.X));
        }

        [Fact]
        public void Tecan_icontrol_endpoint_workbook_is_imported()
        {
            var path = Path.Combine(_dir, "tecan.xlsx");
            using (var workbook = new ClosedXML.Excel.XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Sheet1");
                sheet.Cell(1, 1).Value = "Application: Tecan i-control";
                sheet.Cell(2, 1).Value = "Plate";
                sheet.Cell(2, 5).Value = "Flat bottom [12x8]";
                sheet.Cell(3, 1).Value = "Label: OD450";
                sheet.Cell(4, 1).Value = "<>";
                for (var c = 1; c <= 12; c++)
                    sheet.Cell(4, c + 1).Value = c;
                for (var r = 0; r < 8; r++)
                {
                    sheet.Cell(5 + r, 1).Value = ((char)('A' + r)).ToString();
                    for (var c = 1; c <= 12; c++)
                        sheet.Cell(5 + r, c + 1).Value = r * 12 + c + 0.5;
                }
                workbook.SaveAs(path);
            }
            var measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "OD450", Type = MatrixType.Endpoint } }, 12, 8, false, false);

            var result = Import(path, measurements);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(1.5, Value(result, 0, 0));
            Assert.Equal(96.5, Value(result, 0, 95));

            // an application other than i-control or SparkControl: no custom method takes the workbook
            using (var workbook = new ClosedXML.Excel.XLWorkbook(path))
            {
                workbook.Worksheet(1).Cell(1, 1).Value = "Application: Other";
                workbook.SaveAs(Path.Combine(_dir, "other.xlsx"));
            }
            Assert.IsType<NoImportMethodsFoundImportResult>(Import(Path.Combine(_dir, "other.xlsx"), measurements));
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
