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
    /// Instrument formats imported through the Custom import method, which finds each format's method under the
    /// file name the import settings give (the format as shipped; the library holds it), as the program does.
    /// </summary>
    public class ImportFormatsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-formats-" + Guid.NewGuid().ToString("N"));

        public ImportFormatsTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The name a protocol gives the format's method: the file the format was shipped as ("Tecan.dll" for the methods of
        /// NormeRex.ImportMethods.Custom.Tecan), under which the Custom method finds it in the library.
        /// </summary>
        private static string PlugIn(Type method) => method.Namespace.Substring("NormeRex.ImportMethods.Custom.".Length) + ".dll";

        /// <summary>
        /// A new protocol (no layout yet) takes the measurements that the file brings.
        /// </summary>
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

        private static double Value(IImportResult result, int container, int matrix, int position, int point = 0)
            => ((NormeRex.Data.Pmc.Point1D<double>)result.ImportedData[container][matrix][position][point]).Value;

        private static string[] Names(IImportResult result) => result.ImportedData.NamesOfMatrices.ToArray();

        private static string WizardXml(string cpm) =>
            "<WizardMeasurementData WizardSoftwareVersion=\"1.2\" MeasuredBy=\"Ann\" InstrumentSerialNumber=\"W2-7\" ProtocolName=\"RIA\" ProtocolID=\"3\">" +
            "<IsotopeList><Isotope Name=\"I-125\" LowerEnergyWindowKev=\"15\" UpperEnergyWindowKev=\"75\" /></IsotopeList>" +
            "<MeasurementList NumberOfSamples=\"2\">" +
            "<Measurement ID=\"1\" Rack=\"1\" RackSize=\"5\" SamplePositionInRack=\"1\" Repeat=\"1\" Detector=\"1\" IsHolderDetected=\"True\" SampleBarCode=\"S1\">" +
            "<SpectrumChannelCounts NumberOfChannels=\"3\" KevEnergyPerChannel=\"2\">4,5,6</SpectrumChannelCounts>" +
            $"<IsotopeList><Isotope Name=\"I-125\" Counts=\"100\" CPM=\"{cpm}\" DPM=\"1500\" Efficiency=\"80\" ErrorCpmPercent=\"1.5\" InfoFlag=\"U\" /></IsotopeList></Measurement>" +
            "<Measurement ID=\"2\" Rack=\"1\" RackSize=\"5\" SamplePositionInRack=\"2\" Repeat=\"1\" Detector=\"1\" IsHolderDetected=\"False\" SampleBarCode=\"S2\">" +
            "<SpectrumChannelCounts NumberOfChannels=\"3\" KevEnergyPerChannel=\"2\">7,8,9</SpectrumChannelCounts>" +
            "<IsotopeList><Isotope Name=\"I-125\" Counts=\"20\" CPM=\"240\" DPM=\"300\" Efficiency=\"80\" ErrorCpmPercent=\"3\" /></IsotopeList></Measurement>" +
            "</MeasurementList></WizardMeasurementData>";

        [Fact]
        public void Wizard2Xml_rack_file_is_imported_by_its_three_methods()
        {
            var path = Write("wizard.xml", WizardXml("1200"));

            var cpm = Import(typeof(NormeRex.ImportMethods.Custom.Wizard2Xml.CPM.Wizard2XmlCpm), path);
            Assert.True(cpm.Success, cpm.ErrorMessage?.ToString());
            Assert.Equal(new[] { "I-125 CPM" }, Names(cpm));
            Assert.True(cpm.Measurements.IsRack);
            Assert.Equal(5, cpm.Measurements.Width);
            Assert.Equal(1200, Value(cpm, 0, 0, 0));
            Assert.Equal(240, Value(cpm, 0, 0, 1));
            Assert.True(cpm.ImportedData[0][0][1].IsFlagged);
            Assert.Contains(cpm.MetaData, m => m.ShortName == "MeasuredBy" && m.Value == "Ann");

            var spectral = Import(typeof(NormeRex.ImportMethods.Custom.Wizard2Xml.SpectralCPM.Wizard2XmlSpectralCpm), path);
            Assert.True(spectral.Success, spectral.ErrorMessage?.ToString());
            Assert.Equal(new[] { "SpectrumChannelCounts", "I-125 CPM" }, Names(spectral));
            Assert.Equal(new double[] { 7, 8, 9 }, Enumerable.Range(0, 3).Select(i => Value(spectral, 0, 0, 1, i)));

            var all = Import(typeof(NormeRex.ImportMethods.Custom.Wizard2Xml.All.Wizard2XmlAll), path);
            Assert.True(all.Success, all.ErrorMessage?.ToString());
            Assert.Contains("I-125 Efficiency", Names(all));
            Assert.Contains("SampleBarCode", all.ImportedFieldData.NamesOfMatrices);

            // a count that is not a number: the file is not the method's
            var bad = Import(typeof(NormeRex.ImportMethods.Custom.Wizard2Xml.CPM.Wizard2XmlCpm), Write("bad.xml", WizardXml("many")));
            Assert.IsType<NoImportMethodsFoundImportResult>(bad);
        }

        [Fact]
        public void Dalsalix21_median_block_is_imported_one_plate_per_analyte()
        {
            var path = Write("dalsalix.csv",
                "Program,Dalsalix,Build,2.1", "Batch,B7", "",
                "Data Type:,Count", "Location, Sample,IL-6,TNF,Total Events,Notes", "A1,S1,5,6,50,", "",
                "Data Type:,Median", "\"Location\",\" Sample\",\"IL-6\",\"TNF\",\"Total Events\",\"Notes\"",
                "A1,S1,100,200,50,x", "B2,S2,300,n/a,60,x", "C3,,400,500,70,x", "");

            var result = Import(typeof(NormeRex.ImportMethods.Custom.Dalsalix21.Dalsalix21), path, multiplex: true);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "IL-6", "TNF" }, result.ContainerIDs);
            Assert.Equal(new[] { "Median" }, Names(result));
            Assert.Equal(100, Value(result, 0, 0, 0));
            Assert.Equal(300, Value(result, 0, 0, 13));
            Assert.Equal(200, Value(result, 1, 0, 0));
            Assert.False(result.ImportedData[1][0][13][0].HasValue);
            // a row without a sample name keeps its columns
            Assert.Equal(400, Value(result, 0, 0, 26));

            // a median block whose titles lack the events column
            var bad = Import(typeof(NormeRex.ImportMethods.Custom.Dalsalix21.Dalsalix21),
                Write("bad.csv", "Program,Dalsalix", "Data Type:,Median", "Location, Sample,IL-6", "A1,S1,100"), multiplex: true);
            Assert.IsType<NoImportMethodsFoundImportResult>(bad);
        }

        private static string[] MicroBetaFile(string rowB) => new[]
            {
                "run.dat", "RUN INFORMATION:", "================", "Counting protocol no:  5  2024-06-27 10:15", "Operator: Ann", "COLUMNS:",
                "PLATES:", "=======", "Plate 1", "", "", "", "", "", "", "   1 2 3 4 5 6 7 8 9 10 11 12",
                "A 1 2 3 4 5 6 7 8 9 10 11 12", rowB,
            }.Concat(Enumerable.Range(0, 6).Select(r => (char)('C' + r) + " 0 0 0 0 0 0 0 0 0 0 0 0"))
            .Concat(new[] { "", "", "Total count rate: 123 CPM" }).ToArray();

        [Fact]
        public void MicroBeta2_plates_are_imported_with_run_information()
        {
            var path = Write("run.dat", MicroBetaFile("B 13 14.5 15 16 17 18 19 20 21 22 23 24"));

            var result = Import(typeof(NormeRex.ImportMethods.Custom.MicroBeta2.MicroBeta2), path);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "Plate 1" }, result.ContainerIDs);
            Assert.Equal(96, result.Measurements.GetNumWells());
            Assert.Equal(14.5, Value(result, 0, 0, 13));
            Assert.Contains(result.MetaData, m => m.ShortName == "Counting protocol no" && m.Value == "5");
            Assert.Contains(result.MetaData, m => m.ShortName == "Operator" && m.Value == "Ann");
            Assert.Contains(result.MetaData, m => m.ShortName == "Total count rate" && m.Value == "123 CPM");

            // a row of eleven values
            var bad = Import(typeof(NormeRex.ImportMethods.Custom.MicroBeta2.MicroBeta2), Write("bad.dat", MicroBetaFile("B 13 14 15 16 17 18 19 20 21 22 23")));
            Assert.False(bad.Success);
            Assert.Contains("number of values in the line #2 is not valid", bad.ErrorMessage.ToString());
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
            public void Error(string message, Exception exception = null) => Lines.Add(message + " " + exception);
            public void Fatal(string message, Exception exception = null) => Lines.Add(message);
        }
    }
}
