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
    /// Intelliflex MedianCount and All, Kaleido 4.0 and EnSight 3.0 files imported through the
    /// Custom method, which finds the format's method under the file name the import settings give (the format as
    /// shipped; the library holds it), as the program does.
    /// </summary>
    public class ImportFormats2Tests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nrx-formats2-" + Guid.NewGuid().ToString("N"));

        public ImportFormats2Tests() => Directory.CreateDirectory(_dir);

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

        private static T Point<T>(IImportResult result, int container, int matrix, int position, int point = 0)
            => (T)(object)result.ImportedData[container][matrix][position][point];

        private static T Point<T>(NormeRex.Data.Pmc.FieldContainers fields, int matrix, int position)
            => (T)(object)fields[0][matrix][position][0];

        private static double Value(IImportResult result, int container, int matrix, int position)
            => Point<NormeRex.Data.Pmc.Point1D<double>>(result, container, matrix, position).Value;

        private static string[] Names(IImportResult result) => result.ImportedData.NamesOfMatrices.ToArray();

        /// <summary>Intelliflex export: one row a well, the plate's columns, then per region and reporter the statistics.</summary>
        private string IntelliflexFile(string name, string geometry, string b2Median) => Write(name,
            "PLATE NAME,PLATE GEOMETRY,SERIAL NUMBER,WELL LOCATION,SAMPLE ID,R1: RP1 ANALYTE,R1: RP1 MEDIAN,R1: RP1 COUNT,R2: RP1 ANALYTE,R2: RP1 MEDIAN,R2: RP1 COUNT",
            $"P1,{geometry},SN-5,A1,S1,IL-6,10.5,50,TNF,20.5,60",
            $"P1,{geometry},SN-5,B2,S2,IL-6,{b2Median},51,TNF,21.5,61");

        [Fact]
        public void Intelliflex_median_and_count_are_imported_one_plate_per_region()
        {
            var method = typeof(NormeRex.ImportMethods.Custom.DalsalixIntelliflex.MedianCount.IntelliflexMedianCount);

            var result = Import(method, IntelliflexFile("flex.csv", "Plate96Well", "11.5"), multiplex: true);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "IL-6", "TNF" }, result.ContainerIDs);
            Assert.Equal(new[] { "RP1 MEDIAN", "RP1 COUNT" }, Names(result));
            Assert.Equal(10.5, Value(result, 0, 0, 0));
            Assert.Equal(11.5, Value(result, 0, 0, 13));
            Assert.Equal(61, Value(result, 1, 1, 13));
            Assert.Contains(result.MetaData, m => m.Value == "SN-5");

            // a median that is not a number: the method's own message reaches the program
            var bad = Assert.Throws<CustomImportMessageException>(() => Import(method, IntelliflexFile("bad.csv", "Plate96Well", "n/a"), multiplex: true));
            Assert.Equal("R1: RP1 MEDIAN contains invalid data \"n/a\".", bad.Message);
        }

        [Fact]
        public void Intelliflex_all_imports_the_well_fields_beside_the_statistics()
        {
            var method = typeof(NormeRex.ImportMethods.Custom.DalsalixIntelliflex.All.IntelliflexAll);

            var result = Import(method, IntelliflexFile("flex.csv", "Plate96Well", "11.5"), multiplex: true);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "RP1 MEDIAN", "RP1 COUNT" }, Names(result));
            var fields = result.ImportedFieldData.NamesOfMatrices.ToList();
            Assert.Contains("SAMPLE ID", fields);
            Assert.Equal("S2", Point<NormeRex.Data.Pmc.Point1D<string>>(result.ImportedFieldData, fields.IndexOf("SAMPLE ID"), 13).Value);
            Assert.Equal(20.5, Value(result, 1, 0, 0));

            // a plate geometry the instrument does not have
            var bad = Assert.Throws<CustomImportMessageException>(() => Import(method, IntelliflexFile("bad.csv", "Plate48Well", "11.5"), multiplex: true));
            Assert.Equal("The plate geometry \"Plate48Well\" is currently not supported.", bad.Message);
        }

        private const string Filter = "<filter_Module_Settings><emission_Wavelength>560</emission_Wavelength></filter_Module_Settings>";

        private static string KaleidoPoint(string well, int repeat, string time, params (string name, string value)[] values) =>
            $"<measurementData><Plate_Barcode>BC-7</Plate_Barcode><Well_ID>{well}</Well_ID><Repeat>{repeat}</Repeat><Window>1</Window>" +
            $"<Time>{time}</Time>" + string.Concat(values.Select(v => $"<{v.name}>{v.value}</{v.name}>")) + "</measurementData>";

        /// <summary>
        /// Kaleido 4.0 export: an absorbance read, a two-channel fluorescence read and a luminescence read run twice in
        /// a loop (the measurement sequence lists it once a run, under one guid), on a 96-well plate.
        /// </summary>
        private string KaleidoFile(string name, string version) => Write(name,
            $"<export version=\"{version}\" application=\"Kaleido 4.0.1\">",
            "<protocol name=\"ELISA\"><plateMap wellsX=\"12\" wellsY=\"8\" />",
            "<measurementSequence><operations><absorbanceOperation name=\"OD450\" guid=\"abs\" />",
            "<fluorescenceOperation name=\"FI\" guid=\"fi\"><filter_Module_Settings><emission_Wavelength>520</emission_Wavelength><emission_Wavelength>620</emission_Wavelength></filter_Module_Settings></fluorescenceOperation>",
            "<luminescenceOperation name=\"Glow\" guid=\"lum\">" + Filter + "</luminescenceOperation><luminescenceOperation name=\"Glow\" guid=\"lum\">" + Filter + "</luminescenceOperation></operations></measurementSequence>",
            "<screen instrumentSerialNumber=\"K-42\" started=\"2024-06-27T10:00:00Z\" ended=\"2024-06-27T10:05:00Z\"><measurementData>",
            "<operationData operation_Name=\"OD450\">" + KaleidoPoint("A1", 1, "00:00:00", ("Result_Channel_1", "0.512")) + KaleidoPoint("B2", 1, "00:00:00", ("Result_Channel_1", "INF")) + "</operationData>",
            "<operationData operation_Name=\"FI\">" + KaleidoPoint("A1", 1, "00:00:10", ("Result_Channel_1", "1500"), ("Result_Channel_2", "700")) + "</operationData>",
            "<operationData operation_Name=\"Glow\">" + KaleidoPoint("A1", 1, "00:00:20", ("Result_Channel_1", "30")) + KaleidoPoint("A1", 2, "00:01:30.5", ("Result_Channel_1", "45")) + "</operationData>",
            "</measurementData></screen></protocol>",
            "<comments><comment timestamp=\"2024-06-27T10:06:00Z\" type=\"Note\" creatorID=\"ann\">plate sealed</comment></comments>",
            "<electronicSignatures><Protocol><electronicSignature Time=\"2024-06-27T09:00:00Z\" TypeOfSignature=\"Approved\" Signer=\"bob\" /></Protocol></electronicSignatures>",
            "</export>");

        [Fact]
        public void Kaleido40_export_is_imported_with_one_matrix_a_channel_and_its_loop_as_kinetics()
        {
            var method = typeof(NormeRex.ImportMethods.Custom.Kaleido40.Kaleido40);

            var result = Import(method, KaleidoFile("kaleido.xml", "4.0.1"));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "BC-7" }, result.ContainerIDs);
            Assert.Equal(new[] { "OD450", "FI (Channel 1)", "FI (Channel 2)", "Glow" }, Names(result));
            Assert.Equal(new[] { "abs", "fi-1", "fi-2", "lum" }, result.Measurements.Matrices.Select(m => m.Id));
            Assert.Equal(96, result.ImportedData[0][0].NumPositions);
            Assert.Equal(0.512, Value(result, 0, 0, 0));
            var infinite = Point<NormeRex.Data.Pmc.Point1D<double>>(result, 0, 0, 13);
            Assert.True(double.IsPositiveInfinity(infinite.Value) && infinite.IsFlagged);
            Assert.False(result.ImportedData[0][0][1][0].HasValue);
            Assert.Equal(700, Value(result, 0, 2, 0));
            var glow = Point<NormeRex.Data.Pmc.Point2D<double>>(result, 0, 3, 0, 1);
            Assert.Equal(90.5, glow.X);
            Assert.Equal(45, glow.Y);
            Assert.Equal(AxisType.Time, result.Measurements.Matrices[3].XAxisType);
            Assert.Contains(result.MetaData, m => m.ShortName == "InstrumentSerialNumber" && m.Value == "K-42");
            Assert.Contains(result.MetaData, m => m.ShortName == "Comments" && m.Value.EndsWith("Note (ann) - plate sealed"));
            Assert.Contains(result.MetaData, m => m.ShortName == "ProtocolElectronicSignatures" && m.Value.EndsWith("Approved - bob"));

            // a file of another major version: no custom method takes it
            Assert.IsType<NoImportMethodsFoundImportResult>(Import(method, KaleidoFile("old.xml", "3.5")));
        }

        [Fact]
        public void Kaleido_nexus_export_adds_the_ratio_of_a_two_channel_htrf_read()
        {
            var path = Write("nexus.xml",
                "<export version=\"4.1.0\" application=\"Kaleido Nexus\"><protocol name=\"HTRF\"><plateMap wellsX=\"12\" wellsY=\"8\" />",
                "<measurementSequence><operations><timeResolvedFluorescenceOperation name=\"TRF\" guid=\"trf\"><filter_Module_Settings>" +
                "<emission_Wavelength>620</emission_Wavelength><emission_Wavelength>665</emission_Wavelength></filter_Module_Settings></timeResolvedFluorescenceOperation></operations></measurementSequence>",
                "<screen instrumentSerialNumber=\"K-42\" started=\"2024-06-27T10:00:00Z\" ended=\"2024-06-27T10:05:00Z\"><measurementData>",
                "<operationData operation_Name=\"TRF\">" + KaleidoPoint("A1", 1, "00:00:00", ("Result_Channel_1", "20000"), ("Result_Channel_2", "5000"), ("Result_Ratio", "0.25"), ("Result_HTRFRatio", "2500")) + "</operationData>",
                "</measurementData></screen></protocol><comments /></export>");

            var result = Import(typeof(NormeRex.ImportMethods.Custom.Kaleido40.Kaleido40), path);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "TRF (Channel 1)", "TRF (Channel 2)", "TRF (HTRF)" }, Names(result));
            Assert.Equal(new[] { "trf-1", "trf-2", "trf-htrf" }, result.Measurements.Matrices.Select(m => m.Id));
            Assert.Equal(2500, Value(result, 0, 2, 0));
            Assert.Equal(MatrixNumericalFormattingType.DecimalPlaces, result.Measurements.Matrices[2].NumericalFormatting.Type);
            Assert.Equal(5, result.Measurements.Matrices[2].NumericalFormatting.Precision);
        }

        private static string EnSightPoint(int n, string well, int iteration, string time, string element, string value) =>
            $"<dp{n} wellId=\"{well}\" plateBC=\"BC-9 \" plateIteration=\"1\" iteration=\"{iteration}\" time=\"{time}\"><{element} isPrimaryResult=\"true\">{value}</{element}></dp{n}>";

        /// <summary>EnSight 3.0 export: an absorbance endpoint and a luminescence read twice (kinetics), on a 96-well plate.</summary>
        private string EnSightFile(string name, string lastWell) => Write(name,
            "<export version=\"3.0.0\"><protocol guid=\"p-1\" name=\"Viability\" owner=\"ann\">",
            "<plateType name=\"96 Standard\" /><plateMap wellsX=\"12\" wellsY=\"8\" />",
            "<measurementSequence><operations><absorbance name=\"Abs\" /><luminescence name=\"Glow\" /></operations></measurementSequence>",
            "<screen><measurementData>",
            "<operationData operationName=\"Abs\" technologyAbreviation=\"ABS\">" + EnSightPoint(1, "A1", 1, "0", "absorbance", "0.25") + EnSightPoint(2, lastWell, 1, "0", "absorbance", "1.5") + "</operationData>",
            "<operationData operationName=\"Glow\" technologyAbreviation=\"LUM\">" + EnSightPoint(1, "A1", 1, "10", "luminescence", "300") + EnSightPoint(2, "A1", 2, "70", "luminescence", "450") + "</operationData>",
            "</measurementData></screen></protocol>",
            "<comments><comment timestamp=\"2024-06-27T10:06:00Z\" type=\"Note\" creatorID=\"ann\"><text>lid on</text></comment></comments></export>");

        [Fact]
        public void EnSight30_export_is_imported_with_endpoint_and_kinetic_operations()
        {
            var method = typeof(NormeRex.ImportMethods.Custom.EnSight30.EnSight);

            var result = Import(method, EnSightFile("ensight.xml", "B2"));

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(new[] { "BC-9 " }, result.ContainerIDs);
            Assert.Equal(new[] { "Abs", "Glow" }, Names(result));
            Assert.Equal(0.25, Value(result, 0, 0, 0));
            Assert.Equal(1.5, Value(result, 0, 0, 13));
            Assert.Equal(MatrixType.Kinetics, result.Measurements.Matrices[1].Type);
            var second = Point<NormeRex.Data.Pmc.Point2D<double>>(result, 0, 1, 0, 1);
            Assert.Equal(450, second.Y);
            Assert.Contains(result.MetaData, m => m.ShortName == "PlateBarcode" && m.Value == "BC-9");
            Assert.Contains(result.MetaData, m => m.ShortName == "Comments" && m.Value.EndsWith("Note (ann) - lid on"));

            // a data point whose well is not a well id: the method's message comes back
            var bad = Import(method, EnSightFile("bad.xml", "B"));
            Assert.False(bad.Success);
            Assert.Equal("WellId B is not a valid Well ID", bad.ErrorMessage.ToString());
        }

        [Fact]
        public void EnSight30_data_point_without_iteration_attributes_is_imported()
        {
            var path = EnSightFile("ensight.xml", "B2");
            File.WriteAllText(path, File.ReadAllText(path).Replace("<dp2 wellId=\"B2\" plateBC=\"BC-9 \" plateIteration=\"1\" iteration=\"1\"", "<dp2 wellId=\"B2\" plateBC=\"BC-9 \""));

            var result = Import(typeof(NormeRex.ImportMethods.Custom.EnSight30.EnSight), path);

            Assert.True(result.Success, result.ErrorMessage?.ToString());
            Assert.Equal(MatrixType.Endpoint, result.Measurements.Matrices[0].Type);
            Assert.Equal(1.5, Value(result, 0, 0, 13));
        }

        [Fact]
        public void EnSight30_finds_a_file_that_is_not_xml_incompatible()
        {
            var method = new NormeRex.ImportMethods.Custom.EnSight30.EnSight();

            Assert.False(method.CheckCompatibility(new TestFile(Write("plate.csv", "Well,Value", "A1,0.25")), null));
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
