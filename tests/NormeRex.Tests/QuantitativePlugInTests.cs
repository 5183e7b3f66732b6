namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml.Linq;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using Xunit;

    /// <summary>
    /// AssayPlugIns' Quantitative plug-in of several plates (QuantitativeMulti, on QuantitativeBase) as the Analysis program runs
    /// it: AnalysisPlugInProxy creates it by assembly and class name, gives it the protocol (its Quantitative
    /// settings) and the run details (a layout a plate, each naming the plate whose standards its curve is fitted to),
    /// builds the report and logs the advice. The helpers are those of AssayFitPlugInsTests.
    /// </summary>
    public class QuantitativePlugInTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "QuantitativePlugInTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> loggedErrors = new List<string>();

        public QuantitativePlugInTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static double FourPL(double x)
        {
            // Bottom 0.1, top 2.1, mid-point 20, slope 1.5.
            return 2.1 + (0.1 - 2.1) / (1 + Math.Pow(x / 20, 1.5));
        }

        private static readonly double[] StandardConcs = { 1.0, 3, 10, 30, 100, 300 };

        private static readonly double[] UnknownConcs = { 2.0, 5, 15, 40, 80, 200 };

        /// <summary>
        /// Two plates of six columns and two rows (a row a replicate): the standards on the first, the unknowns on the
        /// second; both plates' curve is the first plate's standards (type 2).
        /// </summary>
        private static string RunDetails()
        {
            string Row(IEnumerable<double> concs) => string.Join(" ", concs.Select(x => FourPL(x).ToString("R", CultureInfo.InvariantCulture)));
            string Plate(int type) => string.Join("", Enumerable.Range(0, 12).Select(i =>
                string.Format("<LayoutPos Id='{0}' TypeId='{1}' Group='{2}' />", i + 1, type, i % 6 + 1)));
            var readings = "Plate 1\n" + Row(StandardConcs) + "\n" + Row(StandardConcs) + "\nPlate 2\n" + Row(UnknownConcs) + "\n" + Row(UnknownConcs);
            return $@"<AssayRunDetails>
  <Assay ArrayTransNums='1'>
    <UserData>
      <RawData IsGridMode='true' NumPlates='2'><Contents>{readings}</Contents></RawData>
      <Layout IsMultiple='true' Type='User'>
        <UserLayout>
          <LayoutDimensions Width='6' Height='2' />
          <MultiLayout>
            <LayoutPositions UseCurveContainer='1' UseCurveType='2'>{Plate(2)}</LayoutPositions>
            <LayoutPositions UseCurveContainer='1' UseCurveType='2'>{Plate(5)}</LayoutPositions>
          </MultiLayout>
        </UserLayout>
      </Layout>
      <TableData>{string.Join(",", StandardConcs)}</TableData>
    </UserData>
  </Assay>
</AssayRunDetails>";
        }

        /// <summary>
        /// The protocol: its layout's sample types (every type the plug-ins order their groups by), the table of the standards' concentrations and the plug-in's settings.
        /// </summary>
        private static string AssayXml(string groupTable, string more = "")
        {
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "Blank" }, { 4, "Control" }, { 5, "Unknown" } };
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 27, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var types = string.Concat(ids.Select(id => string.Format("<SampleType Id='{0}' Name='{1}' Colour='White' />", id, names.TryGetValue(id, out var name) ? name : "Type" + id)));
            var settings = "<Quantitative xmlns='http://www.normerex/plugins' RawText='OD' TableReplicateOrientation='Horizontal'>"
                + "<Fit Method='4PL' CalculateConcentrationForEachReplicate='true' />"
                + "<Axes><Axis Id='X' Type='Log' Title='Conc.' Units='ng/mL' /><Axis Id='Y' Type='Lin' Title='OD' /></Axes>"
                + "<CurveDataTable />" + groupTable + more + "</Quantitative>";
            return "<assay><Layouts Width='6' Height='2'><SampleTypes>" + types + "</SampleTypes></Layouts>"
                + "<sections><section><ParamTable DataType='StandardConcs' TransNum='1' /></section></sections>"
                + "<PlugIn Type='Quantitative'>" + settings + "</PlugIn></assay>";
        }

        /// <summary>
        /// The group table's column of the heading given: its value in each row (a row a sample group).
        /// </summary>
        private static List<string> Column(XElement table, string heading)
        {
            var header = table.Element("Header").Elements("Col").Select(c => c.Value).ToList();
            int index = header.IndexOf(heading);
            Assert.True(index >= 0, heading + " is not a column of " + string.Join(" | ", header));
            return table.Elements("Row").Select(r => r.Elements("Col").ElementAt(index).Value).ToList();
        }

        private const string GroupTable = "<GroupTable ConcentrationUnits='ng/mL'><StatisticOperations /></GroupTable>";

        [Fact]
        public void QuantitativeMultiReadsTheSecondPlatesUnknownsOffTheCurveOfTheFirstPlatesStandards()
        {
            var report = RunPlugIn("AssayPlugIns.QuantitativeMulti", AssayXml(GroupTable), RunDetails(), out bool built);

            // The curve's sheet (its chart, parameters and data), then the second plate's group table: the first plate
            // holds only standards and has none.
            Assert.True(built);
            Assert.Empty(loggedErrors);
            Assert.Equal(new[] { "Chart1", "FitParametersTable", "FitDataTable", "GroupTable" }, report.Root.Elements().Select(e => (string)e.Attribute("Id")));
            var exr = XNamespace.Get("http://www.normerex.com/ReportExcelRender");
            Assert.Equal(new[] { "Curve", "Curve", "Curve", "Plate 2" }, report.Root.Elements().Select(e => (string)e.Attribute(exr + "SheetName")));
            // The unknowns' concentrations are those they were read at, off the 4PL of the first plate's standards.
            var table = report.Root.Elements("GroupTable").Single(t => (string)t.Attribute("Id") == "GroupTable");
            Assert.Equal(Enumerable.Range(1, 6).Select(g => "Unknown" + g), Column(table, "Sample"));
            var concs = Column(table, "Conc.\n(ng/mL)\n(Average)").Select(x => double.Parse(x, CultureInfo.CurrentCulture)).ToList();
            for (int i = 0; i < UnknownConcs.Length; i++)
                Assert.Equal(UnknownConcs[i], concs[i], 2);
            Assert.All(Column(table, "%CV"), x => Assert.Equal(0, double.Parse(x, CultureInfo.CurrentCulture), 6));
        }

        [Fact]
        public void QuantitativeInterpretationLabelsEachGroupByItsConcentrationBeforeTheStatisticsColumns()
        {
            // A group of 30 ng/mL or more is "High", else "Low"; its statistics follow in their own columns.
            var interpretation = "<Interpretation DefaultLabel='Low' LabelTitle='Call'><Expression Op='&gt;=' Value='30' Label='High' /></Interpretation>";

            var report = RunPlugIn("AssayPlugIns.QuantitativeMulti", AssayXml(GroupTable, interpretation), RunDetails(), out bool built);

            Assert.True(built);
            var table = report.Root.Elements("GroupTable").Single(t => (string)t.Attribute("Id") == "GroupTable");
            var header = table.Element("Header").Elements("Col").Select(c => c.Value).ToList();
            Assert.Equal(new[] { "Call", "%CV", "SD", "Std Err" }, header.Skip(header.Count - 4));
            Assert.Equal(new[] { "Low", "Low", "Low", "High", "High", "High" }, Column(table, "Call"));
        }

        [Fact]
        public void QuantitativeMultiAdvisesAndBuildsNoReportWhenALayoutUsesTheStandardsOfAPlateWithoutData()
        {
            // The second plate's curve is to come from a third plate, which the run has no readings of.
            var runDetails = RunDetails().Replace("<LayoutPositions UseCurveContainer='1' UseCurveType='2'><LayoutPos Id='1' TypeId='5'", "<LayoutPositions UseCurveContainer='3' UseCurveType='2'><LayoutPos Id='1' TypeId='5'");

            var report = RunPlugIn("AssayPlugIns.QuantitativeMulti", AssayXml(GroupTable), runDetails, out bool built, logAdvice: true);

            // The advice speaks of plates, as the user knows them.
            Assert.False(built);
            Assert.Null(report);
            Assert.Contains(loggedErrors, e => e.Contains("The layout for plate 2 is configured to use calibrators on plate 3, however no data has been provided for plate 3."));
        }

        [Fact]
        public void QuantitativeMatrixSheetLaysEachPlatesSamplesAndTheirWellsLastResultsOutAsThePlate()
        {
            var settings = AssayXml(GroupTable).Replace("RawText='OD'", "RawText='OD' IncludeMatrixSheet='true'");

            var report = RunPlugIn("AssayPlugIns.QuantitativeMulti", settings, RunDetails(), out bool built);

            // A sheet a plate: the layout's samples by well, then each well's last result (the second plate's
            // unknowns' concentrations), a row of the plate a row.
            Assert.True(built);
            var exr = XNamespace.Get("http://www.normerex.com/ReportExcelRender");
            var matrices = report.Root.Elements("Matrix").Where(m => (string)m.Attribute(exr + "SheetName") == "Results by Layout - Plate 2").ToList();
            Assert.Equal(new[] { "Matrix1", "Matrix2" }, matrices.Select(m => (string)m.Attribute("Id")));
            Assert.All(matrices[0].Elements("Row"), row => Assert.Equal(Enumerable.Range(1, 6).Select(g => "Unknown" + g), row.Elements("Col").Select(c => c.Value)));
            Assert.All(matrices[1].Elements("Row"), row => Assert.Equal(UnknownConcs, row.Elements("Col").Select(c => double.Parse(c.Value, CultureInfo.CurrentCulture))));
        }

        // The curve fitted to the raw readings of each replicate, the readings as a percentage of the top standard beside
        // them: each column of the curve's data table is headed, the normalised average (the top standard's is 100) too.
        [Fact]
        public void QuantitativeFitDataTableHeadsEachColumnWhenTheCurveIsFittedToTheRawReplicates()
        {
            var settings = AssayXml(GroupTable).Replace("CalculateConcentrationForEachReplicate='true' />",
                "CalculateConcentrationForEachReplicate='true' FitToRawOrBlankCorrected='true' /><Normalise Type='Absolute' Sample1Type='2' Sample1Group='6' Percentage='true' ResultTitle='%Top' />")
                .Replace("<CurveDataTable />", "<CurveDataTable IncludeRaw='true' IncludeRawAverage='true' IncludeRawPCV='true' />");

            var report = RunPlugIn("AssayPlugIns.QuantitativeMulti", settings, RunDetails().Replace("NumPlates='2'", "NumPlates='1'"), out bool built);

            Assert.True(built);
            var table = report.Root.Elements("GroupTable").Single(t => (string)t.Attribute("Id") == "FitDataTable");
            Assert.All(table.Elements("Row"), row => Assert.Equal(table.Element("Header").Elements("Col").Count(), row.Elements("Col").Count()));
            Assert.Equal(100, double.Parse(Column(table, "%Top\n(Average)").Last(), CultureInfo.CurrentCulture), 6);
        }

        private XDocument RunPlugIn(string className, string assayXml, string runDetailsXml, out bool built, bool logAdvice = false)
        {
            return PlugInProxyRunner.Run(folder, loggedErrors, className, assayXml, runDetailsXml, out built, logAdvice);
        }
    }
}
