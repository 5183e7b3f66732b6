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
    /// AssayPlugIns' analysis plug-ins as the Analysis program runs them: AnalysisPlugInProxy creates the
    /// plug-in by assembly and class name through the plug-in factory, gives it the protocol and the
    /// run details file, builds the report and logs the plug-in's advice.
    /// </summary>
    public class AssayAnalysisPlugInsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AssayAnalysisPlugInsTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> loggedErrors = new List<string>();

        public AssayAnalysisPlugInsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // A 3 x 2 plate: two blanks, the standard, three unknowns; the standard's concentration is 10.
        private const string Layout = "3,1,3,1,2,1,5,1,5,2,5,3";
        private const string Readings = "0.05 0.05 1.05\n0.55 0.30 0.80";

        [Fact]
        public void SingleStandardWorksOutTheUnknownsFromTheBlankCorrectedStandard()
        {
            var report = RunSingleStandard(flagged: null, out bool built);

            Assert.True(built);
            // Blank 0.05, standard 1.05 - 0.05 = 1.0 for 10 ng/mL: an unknown of 0.30 - 0.05 = 0.25 is 2.5 ng/mL.
            Assert.Equal(5.0, ConcentrationOf(report, "Unknown1"), 6);
            Assert.Equal(2.5, ConcentrationOf(report, "Unknown2"), 6);
            Assert.Equal(7.5, ConcentrationOf(report, "Unknown3"), 6);
            var header = report.Descendants("GroupTable").Single().Element("Header").Elements("Col").Select(x => x.Value).ToList();
            Assert.Contains("Raw", header);
            Assert.Contains("Raw\n(Corrected)", header);
            Assert.Equal("Conc. (ng/mL)", header.Last());
            Assert.Empty(loggedErrors);
        }

        [Fact]
        public void SingleStandardGivesNoReportAndAdvisesWhenItsStandardIsFlagged()
        {
            var report = RunSingleStandard(flagged: "3", out bool built);

            Assert.False(built);
            Assert.Null(report);
            var advice = Assert.Single(loggedErrors);
            Assert.StartsWith("Plugin Advice Tip (Warning): The analysis could not be performed.", advice);
            Assert.Contains("standard positions have been flagged", advice);
        }

        [Fact]
        public void SingleStandardReportsNAForAGroupWhoseOnlyWellWasNotRead()
        {
            var report = RunPlugIn("AssayPlugIns.SingleStandard", AssayXml(3, 2, "SingleStandard"),
                RunDetailsXml(null, "0.05 0.05 1.05\n0.55 - 0.80", Layout, "<TableData>10</TableData>"), out bool built);

            Assert.True(built);
            Assert.Equal(5.0, ConcentrationOf(report, "Unknown1"), 6);
            var unread = report.Descendants("GroupTable").Single().Elements("Row").Single(r => r.Elements("Col").Any(c => c.Value == "Unknown2"));
            Assert.Equal("NA", unread.Elements("Col").Last().Value);
        }

        [Fact]
        public void KineticChartsChartEachWellOverItsCycles()
        {
            var runDetails = RunDetailsXml(null, "0.1 0.9\n0.2 0.8\n0.4 0.7", "5,1,5,2", "");
            var report = RunPlugIn("AssayPlugIns.KineticCharts", AssayXml(2, 1, "KineticCharts"), runDetails, out bool built);

            Assert.True(built);
            var charts = report.Root.Elements("Chart").ToList();
            Assert.Equal(new[] { "Position 1", "Position 2" }, charts.Select(c => c.Attribute("Title").Value));
            var ys = charts.Select(c => c.Descendants("Point").Select(p => double.Parse(p.Attribute("Y").Value, CultureInfo.InvariantCulture)).ToArray());
            Assert.Equal(new[] { new[] { 0.1, 0.2, 0.4 }, new[] { 0.9, 0.8, 0.7 } }, ys);
        }

        [Fact]
        public void KineticLysisChartsEachWellWithTheEndOfItsLagPhase()
        {
            // Two wells read over 8 cycles (each cycle the whole 2 x 1 layout): the first rises and falls back, the second keeps rising.
            var cycles = new[] { "0.1 0.1", "0.1 0.2", "0.2 0.3", "0.6 0.4", "1.0 0.5", "1.0 0.6", "0.5 0.7", "0.1 0.8" };
            var runDetails = RunDetailsXml(null, string.Join("\n", cycles), "5,1,5,2", "");
            var report = RunPlugIn("AssayPlugIns.KineticLysis", AssayXml(2, 1, "KineticLysis"), runDetails, out bool built);

            Assert.True(built);
            var charts = report.Root.Elements("Chart").ToList();
            Assert.Equal(2, charts.Count);
            var texts = report.Root.Elements("Text").Select(t => t.Value).ToList();
            Assert.Contains("Crossing point was reached at X = 8", texts);
            Assert.Contains("Crossing point was not reached", texts);

            // Four cycles do: each pass's last window counts, so the sharpest rise, into the last cycle, ends the lag.
            report = RunPlugIn("AssayPlugIns.KineticLysis", AssayXml(2, 1, "KineticLysis"), RunDetailsXml(null, "0.1 0.1\n0.1 0.2\n0.1 0.3\n0.5 0.4", "5,1,5,2", ""), out built);
            Assert.True(built);
            Assert.Contains("X of end of lag phase = 2", report.Root.Elements("Text").Select(t => t.Value));
        }

        [Fact]
        public void GfrFitsTheLogOfThePlasmaCountsOverTimeByLinearRegression()
        {
            // Background 100 CPM; the blood samples fall by e^-0.01 a minute from 20000 CPM (background subtracted) at 120
            // minutes after the injection: ln(%) = ln(100) + 1.2 - 0.01 t, so the intercept is 100 e^1.2 = 332.0 %.
            var counts = "Background CPM: 100\nStandard CPM: 10100\nPatientSample1: CPM 20100 Time 120\n" +
                         "PatientSample2: CPM 11076.2327 Time 180\nPatientSample3: CPM 6123.7884 Time 240";
            var parameters = new[] { "170", "70", "40", "12.5", "10.5", "0900", "1", "3", "2", "500", "1" };
            var runDetails = $@"<AssayRunDetails>
  <Assay ArrayTransNums='{string.Join(",", Enumerable.Range(1, parameters.Length))}'>
    <UserData>
      <RawData IsGridMode='false' NumPlates='1'><Contents>{counts}</Contents></RawData>
      <Layout IsMultiple='false' Type='Default'><Data>5,1</Data></Layout>
      {string.Concat(parameters.Select(p => "<TableData>" + p + "</TableData>"))}
    </UserData>
  </Assay>
</AssayRunDetails>";

            var report = RunPlugIn("AssayPlugIns.Gfr", AssayXml(1, 1, "Gfr"), runDetails, out bool built);

            Assert.True(built);
            // The fit line is drawn from the regression at 0 and at the last sample, taken back from ln(%).
            var line = report.Descendants("Series").Single(x => x.Attribute("Name").Value == "Linear Regression").Elements("Point")
                .Select(p => double.Parse(p.Attribute("Y").Value, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(332.018, line[0], 2);
            Assert.Equal(30.119, line[1], 2);
            var results = report.Descendants("GroupTable").First(t => t.Element("Header").Elements("Col").First().Value == "Results")
                .Elements("Row").ToDictionary(r => r.Elements("Col").First().Value, r => r.Elements("Col").Last().Value);
            Assert.Equal(0.01, double.Parse(results["Slope constant"], CultureInfo.CurrentCulture), 6);
            Assert.Equal("1", results["R²"]);
            // Decimal places are pushed away from zero: 332.02 is written 332.1, ln 2 / 0.01 = 69.31 is written 69.4.
            Assert.Equal("332.1", results["Intercept (%)"]);
            Assert.Equal("69.4", results["Slope half-time (mins)"]);
            Assert.Empty(loggedErrors);
        }

        private XDocument RunSingleStandard(string flagged, out bool built)
        {
            return RunPlugIn("AssayPlugIns.SingleStandard", AssayXml(3, 2, "SingleStandard"), RunDetailsXml(flagged, Readings, Layout, "<TableData>10</TableData>"), out built);
        }

        private XDocument RunPlugIn(string className, string assayXml, string runDetailsXml, out bool built)
        {
            return PlugInProxyRunner.Run(folder, loggedErrors, className, assayXml, runDetailsXml, out built);
        }

        private static double ConcentrationOf(XDocument report, string sampleName)
        {
            var row = report.Descendants("GroupTable").Single().Elements("Row")
                .Single(r => r.Elements("Col").Any(c => c.Value == sampleName));
            return double.Parse(row.Elements("Col").Last().Value, CultureInfo.CurrentCulture);
        }

        private static string RunDetailsXml(string flagged, string readings, string layout, string tableData)
        {
            return $@"<AssayRunDetails>
  <Assay ArrayTransNums='1'>
    <UserData>
      <RawData IsGridMode='true' NumPlates='1'><Contents>{readings}</Contents></RawData>
      <Layout IsMultiple='false' Type='Default'><Data>{layout}</Data></Layout>
      {tableData}
      {(flagged == null ? "" : $"<Flagged><Positions>{flagged}</Positions></Flagged>")}
    </UserData>
  </Assay>
</AssayRunDetails>";
        }

        /// <summary>
        /// The protocol's layout lists every sample type the plug-ins order their groups by.
        /// </summary>
        private static string AssayXml(int width, int height, string plugIn)
        {
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "Blank" }, { 4, "Control" }, { 5, "Unknown" } };
            var types = new StringBuilder();
            foreach (var id in ids)
                types.AppendFormat("<SampleType Id='{0}' Name='{1}' Colour='White' />", id, names.TryGetValue(id, out var name) ? name : "Type" + id);
            return $"<assay><Layouts Width='{width}' Height='{height}'><SampleTypes>{types}</SampleTypes></Layouts><PlugIn Type='{plugIn}' /></assay>";
        }
    }
}
