namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Logging;
    using Xunit;

    /// <summary>
    /// AssayPlugIns' ParallelLine and AntibodyTiters plug-ins, run as the Analysis program runs them: AnalysisPlugInProxy
    /// creates the plug-in by its class name, gives it the protocol (with the plug-in's settings) and the run details
    /// file, and builds the report.
    /// </summary>
    public class ParallelLinePlugInTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ParallelLinePlugInTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> loggedErrors = new List<string>();

        public ParallelLinePlugInTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static double Signal(double dose, double c)
        {
            return 2000 + (100 - 2000) / (1 + Math.Pow(dose / c, 1.5));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParallelLineFitsTheSampleBesideTheStandardAndReportsItsRelativePotency(bool onTwoPlates)
        {
            // A 6 x 2 plate: the standard's six doses on row 1, the sample's on row 2 (or each on a 6 x 1 plate of its
            // own); the sample's curve is the standard's moved to twice the dose (its c doubled), its a, b and d the same.
            var doses = new[] { 1.0, 3, 9, 27, 81, 243 };
            var standard = string.Join(" ", doses.Select(x => Signal(x, 10).ToString("R", CultureInfo.InvariantCulture)));
            var sample = string.Join(" ", doses.Select(x => Signal(x, 20).ToString("R", CultureInfo.InvariantCulture)));
            var readings = onTwoPlates ? "Plate 1\n" + standard + "\nPlate 2\n" + sample : standard + "\n" + sample;
            var layout = onTwoPlates ? "[" + string.Join(",", Enumerable.Repeat("2,1", 6)) + "],[" + string.Join(",", Enumerable.Repeat("5,1", 6)) + "]"
                : string.Join(",", Enumerable.Repeat("2,1", 6).Concat(Enumerable.Repeat("5,1", 6)));
            var runDetails = $@"<AssayRunDetails>
  <Assay ArrayTransNums='1,2,3'>
    <UserData>
      <RawData IsGridMode='true' NumPlates='{(onTwoPlates ? 2 : 1)}'><Contents>{readings}</Contents></RawData>
      <Layout IsMultiple='false' Type='Default'><Data>{layout}</Data></Layout>
      <TableData>1,3,9,27,81,243</TableData><TableData>Sample A</TableData><TableData>20</TableData>
    </UserData>
  </Assay>
</AssayRunDetails>";
            // The protocol's layout lists every sample type the plug-ins order their groups by.
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 27, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "Blank" }, { 4, "Control" }, { 5, "Unknown" } };
            var types = string.Concat(ids.Select(id => $"<SampleType Id='{id}' Name='{(names.TryGetValue(id, out var name) ? name : "Type" + id)}' Colour='White' />"));
            var assay = $"<assay><Layouts Width='6' Height='{(onTwoPlates ? 1 : 2)}'><SampleTypes>{types}</SampleTypes></Layouts>"
                + "<PlugIn Type='ParallelLine'><ParallelLine xmlns='http://www.normerex/plugins'>"
                + "<Acceptance PercentageRange='20'></Acceptance><Method Fit='4PL' /></ParallelLine></PlugIn></assay>";

            var report = RunPlugIn("AssayPlugIns.ParallelLine", assay, runDetails, out bool built);

            // The chart overlays the two fits (each with its points); the group table gives each fit's parameters
            // and the sample's potency relative to the standard: 2, its curve at twice the dose, parallel (its a, b
            // and d within 20% of the standard's), so it passes.
            Assert.True(built);
            Assert.Equal(new[] { "Chart", "Text" }.Concat(Enumerable.Repeat("GroupTable", onTwoPlates ? 2 : 1)), report.Root.Elements().Select(e => e.Name.LocalName));
            Assert.Equal(2, report.Root.Element("Chart").Element("Data").Elements("Series").Count(x => (string)x.Attribute("Type") == "FitLine"));
            Assert.Equal("Acceptance Criteria Range: 20%", report.Root.Element("Text").Value);
            var rows = report.Root.Elements("GroupTable").Elements("Row").Select(r => r.Elements("Col").Select(c => c.Value).ToList()).ToList();
            // A row a fit (a table a plate), named by its group: the standard's first (no potency of its own), then the sample's.
            Assert.Equal(new[] { "Standard", "Unknown" }, rows.Select(r => r[1]));
            Assert.Equal(new[] { "-", "2" }, rows.Select(r => r.Last()));
            Assert.Equal("PASS - IC50 = 20", rows[1][7]);
        }

        [Fact]
        public void AntibodyTitersReadsEachSamplesTiterWhereItsDilutionLineMeetsTheCorrectedSecondaryAntibodyLevel()
        {
            // A 6 x 4 plate: the first sample's six dilutions on row 1, the second's in duplicate down rows 2 and 3
            // (a dilution a column), on row 4 three background wells (50) and three of the secondary antibody and
            // substrate only (450). The readings fall 800 a tenfold dilution, from 2800 and 3200 at a dilution of 1.
            var dilutions = new[] { 100.0, 200, 400, 800, 1600, 3200 };
            Func<double, string> row = top => string.Join(" ", dilutions.Select(x => (top - 800 * Math.Log10(x)).ToString("R", CultureInfo.InvariantCulture)));
            var readings = row(2800) + "\n" + row(3200) + "\n" + row(3200) + "\n50 50 50 440 450 460";
            var layout = string.Join(",", Enumerable.Repeat("5,1", 6).Concat(Enumerable.Repeat("5,2", 12))
                .Concat(Enumerable.Repeat("3,1", 3)).Concat(Enumerable.Repeat("4,1", 3)));
            var runDetails = $@"<AssayRunDetails>
  <Assay ArrayTransNums='1,2,3'>
    <UserData>
      <RawData IsGridMode='true' NumPlates='1'><Contents>{readings}</Contents></RawData>
      <Layout IsMultiple='false' Type='Default'><Data>{layout}</Data></Layout>
      <TableData>{string.Join(",", dilutions)}</TableData><TableData>100</TableData><TableData>3200</TableData>
    </UserData>
  </Assay>
</AssayRunDetails>";
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 27, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "Blank" }, { 4, "Control" }, { 5, "Unknown" } };
            var types = string.Concat(ids.Select(id => $"<SampleType Id='{id}' Name='{(names.TryGetValue(id, out var name) ? name : "Type" + id)}' Colour='White' />"));
            var assay = $"<assay><Layouts Width='6' Height='4'><SampleTypes>{types}</SampleTypes></Layouts></assay>";

            var report = RunPlugIn("AssayPlugIns.AntibodyTiters", assay, runDetails, out bool built);

            // The secondary antibody's level less the background is 400, and the lines are drawn through the readings
            // less the background (2750 and 3150 at 1): the first sample's meets it at a dilution of 10^2.9375, the
            // second's (its duplicates read by their columns) at 10^3.4375.
            Assert.True(built);
            Assert.Equal("Average Background: 50", report.Root.Elements("Text").First().Value);
            Assert.Equal("Secondary Antibody Only Average (Corrected): 400", report.Root.Elements("Text").ElementAt(1).Value);
            Assert.Equal(6, report.Root.Element("Chart").Element("Data").Elements("Series").Count());
            var rows = report.Root.Element("GroupTable").Elements("Row").Select(r => r.Elements("Col").Select(c => c.Value).ToList()).ToList();
            // A row a sample: its slope (with the %CV of its one value), intercept, R² and titer.
            Assert.Equal(new[] { "Unknown1", "-800", "-", "2750", "1", "866" }, rows[0]);
            Assert.Equal(new[] { "Unknown2", "-800", "-", "3150", "1", "2738" }, rows[1]);
        }

        private XDocument RunPlugIn(string className, string assayXml, string runDetailsXml, out bool built, bool logAdvice = false)
        {
            return PlugInProxyRunner.Run(folder, loggedErrors, className, assayXml, runDetailsXml, out built, logAdvice);
        }
    }
}
