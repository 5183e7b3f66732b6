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
    /// AssayPlugIns' analysis plug-ins built on the fit plug-in base (MantaFitPlugInBase) as the Analysis program runs them:
    /// AnalysisPlugInProxy creates the plug-in by assembly and class name through the plug-in factory, gives it
    /// the protocol and the run details file, builds the report and logs the plug-in's advice.
    /// </summary>
    public class AssayFitPlugInsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AssayFitPlugInsTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> loggedErrors = new List<string>();

        public AssayFitPlugInsTests()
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

        [Fact]
        public void FitCompareFitsTheStandardsByEachFourAndFiveParameterFitAndBacksTheirConcentrationsOut()
        {
            // Six standards (type 2) in duplicate, a row a replicate; their concentrations are the run's first table.
            var concentrations = new[] { 1.0, 3, 10, 30, 100, 300 };
            var layout = string.Join(",", Enumerable.Range(0, 2).SelectMany(_ => Enumerable.Range(1, 6).Select(g => "2," + g)));
            var row = string.Join(" ", concentrations.Select(x => FourPL(x).ToString("R", CultureInfo.CurrentCulture)));
            var runDetails = RunDetailsXml(row + "\n" + row, layout, "<TableData>" + string.Join(",", concentrations) + "</TableData>");

            var report = RunPlugIn("AssayPlugIns.FitCompare", AssayXml(6, 2, "FitCompare"), runDetails, out bool built);

            Assert.True(built);
            var charts = report.Root.Elements("Chart").ToList();
            Assert.Equal(new[] { "4PL", "4PL (1/x weighting)", "4PL (1/y weighting)", "5PL", "5PL (1/x weighting)", "5PL (1/y weighting)" },
                charts.Select(c => c.Descendants("Series").First(s => s.Attribute("Type").Value == "FitLine").Attribute("Name").Value));
            var parameterTables = Tables(report, "FitParametersTable");
            Assert.Equal(6, parameterTables.Count);
            // The unweighted 4PL finds the curve the standards were read on.
            var parameters = parameterTables[0].Elements("Row").ToDictionary(r => r.Elements("Col").First().Value, r => r.Elements("Col").Last().Value);
            Assert.Equal(20, double.Parse(parameters["c"], CultureInfo.CurrentCulture), 3);
            Assert.Equal(1.5, double.Parse(parameters["b"], CultureInfo.CurrentCulture), 3);
            // It goes through its standards: each backs out at its own concentration, a recovery of 100 %.
            var table = Tables(report, "FitDataTable")[0];
            var header = table.Element("Header").Elements("Col").Select(c => c.Value).ToList();
            int recovery = header.IndexOf("Recovery\n%");
            Assert.Equal(6, table.Elements("Row").Count());
            var recoveries = table.Elements("Row").SelectMany(r => r.Elements("Col").ElementAt(recovery).Elements("Rep"))
                .Select(rep => double.Parse(rep.Value, CultureInfo.CurrentCulture)).ToList();
            Assert.Equal(12, recoveries.Count);
            Assert.All(recoveries, x => Assert.Equal(100, x, 1));
            Assert.Empty(loggedErrors);
        }

        [Fact]
        public void PercentageGrowthInhibitionInterpolatesTheGrowthCurveOfEachCompoundAtFiftyZeroAndMinusFifty()
        {
            // The compound (type 5) along the first row at log10 concentrations -8 to -4; the control (type 4) and the
            // time zero wells (type 27) below: control 1000, time zero 200, so the compound grows 90, 70, 30 % and kills
            // 20, 80 % (below time zero).
            var layout = string.Join(",", Enumerable.Repeat("5,1", 5).Concat(Enumerable.Repeat("4,1", 5)).Concat(Enumerable.Repeat("27,1", 5)));
            var readings = "920 760 440 160 40\n1000 1000 1000 1000 1000\n200 200 200 200 200";
            var runDetails = RunDetailsXml(readings, layout, "<TableData>-8,-7,-6,-5,-4</TableData>");

            var report = RunPlugIn("AssayPlugIns.PercentageGrowthInhibition", AssayXml(5, 3, "PercentageGrowthInhibition"), runDetails, out bool built);

            Assert.True(built);
            var series = report.Root.Element("Chart").Descendants("Point").Select(p => double.Parse(p.Attribute("Y").Value, CultureInfo.InvariantCulture));
            Assert.Equal(new[] { 90.0, 70, 30, -20, -80 }, series);
            // Point to point: 50 % growth half way from -7 to -6, no growth at -5.4, half killed at -4.5.
            var table = report.Root.Element("GroupTable");
            var header = table.Element("Header").Elements("Col").Select(c => c.Value).ToList();
            var row = table.Elements("Row").Single().Elements("Col").ToList();
            double Molar(string column) => double.Parse(row[header.IndexOf(column)].Value, CultureInfo.CurrentCulture);
            Assert.Equal(Math.Pow(10, -6.5), Molar("GI50"), 9);
            Assert.Equal(Math.Pow(10, -5.4), Molar("TGI"), 8);
            Assert.Equal(Math.Pow(10, -4.5), Molar("LC50"), 7);
            Assert.Empty(loggedErrors);
        }

        [Fact]
        public void QpcrAmplificationTakesEachWellsCrossingPointAndReadsTheUnknownsQuantityOffTheStandardsLine()
        {
            // Eight wells: three standards of 10, 20 and 40 copies in duplicate, an unknown in duplicate. Each well reads 0
            // up to its last cycle below the threshold (0.5) and 1 after it, so it crosses half a cycle on: standards at
            // 20.5, 18.5 and 14.5 (cQ = 22.5 - 0.2 quantity), the unknown at 16.5, a quantity of 30.
            var lastCyclesBelow = new[] { 20, 20, 18, 18, 14, 14, 16, 16 };
            var file = new StringBuilder();
            for (int line = 0; line < 8; line++)
                file.Append("Header line " + line + "\r\n");
            for (int well = 0; well < 8; well++)
                file.Append("A" + (well + 1) + ",SYBR," + string.Join(",", Enumerable.Range(1, 25).Select(cycle => cycle <= lastCyclesBelow[well] ? "0" : "1")) + "\r\n");
            var uploaded = Path.Combine(folder, "run.csv");
            File.WriteAllText(uploaded, file.ToString());
            var tables = "<TableData>10,20,40</TableData><TableData>3</TableData><TableData>5</TableData><TableData>0.5</TableData>";
            var runDetails = RunDetailsXml("0 0 0 0 0 0 0 0", "2,1,2,1,2,2,2,2,2,3,2,3,5,1,5,1", tables, "100,101,102,103")
                .Replace("<Contents>", "<Contents UploadedFilePath='" + uploaded + "'>");

            var report = RunPlugIn("AssayPlugIns.QpcrAmplification", AssayXml(8, 1, "QpcrAmplification"), runDetails, out bool built);

            Assert.True(built);
            Assert.Equal(new[] { "Amplification Plot", "Baseline Corrected", "" }, report.Root.Elements("Chart").Select(c => c.Attribute("Title").Value));
            var table = report.Root.Element("GroupTable");
            var header = table.Element("Header").Elements("Col").Select(c => c.Value).ToList();
            var unknown = table.Elements("Row").Single(r => r.Elements("Col").Any(c => c.Value == "Unknown")).Elements("Col").ToList();
            Assert.Equal(16.5, double.Parse(unknown[header.IndexOf("cQ\n(Average)")].Value, CultureInfo.CurrentCulture), 6);
            // Two decimal places, pushed away from zero.
            Assert.Equal(30, double.Parse(unknown[header.IndexOf("Quantity\n(Average)")].Value, CultureInfo.CurrentCulture), 1);
            Assert.Empty(loggedErrors);
        }

        [Fact]
        public void KineticCrossingPointFindsAFallingCrossingWhenAskedForADownwardSlope()
        {
            // Readings falling from 1 to 0 between the second and third cycle cross 0.5 half way, at cycle 2.5.
            var crossing = AssayPlugIns.Analysis.KineticReduction.CrossingPoint(new List<double> { 1, 1, 0, 0 }, 0.5, -1, AssayRun.NumberFormattingOptions.SigFigs(4));

            Assert.True(crossing.HasValue, crossing.ReportedResult);
            Assert.Equal(2.5, crossing.Value, 9);
        }

        [Fact]
        public void FitCompareReportsNoFitAndAdvisesWhenTheStandardsHaveOneConcentration()
        {
            // One standard, read twice: a single concentration, no curve.
            var runDetails = RunDetailsXml("0.5 0.6", "2,1,2,1", "<TableData>10</TableData>");

            var report = RunPlugIn("AssayPlugIns.FitCompare", AssayXml(2, 1, "FitCompare"), runDetails, out bool built, logAdvice: true);

            // The report is built: a text for each fit in place of its chart and tables, and an error advice each,
            // naming the standards the fit needs (4 for a 4PL, 5 for a 5PL).
            Assert.True(built);
            Assert.Equal(Enumerable.Repeat("The curve fit could not be performed.", 6), report.Root.Elements().Select(e => e.Value));
            Assert.Equal(6, loggedErrors.Count);
            Assert.All(loggedErrors, e => Assert.StartsWith("Plugin Advice Tip (Error): The curve fit cannot be performed.", e));
            Assert.Equal(3, loggedErrors.Count(e => e.Contains("less than 5 usable standards")));
        }

        private static List<XElement> Tables(XDocument report, string id)
        {
            return report.Root.Elements("GroupTable").Where(t => (string)t.Attribute("Id") == id).ToList();
        }

        private static double Signal(double conc)
        {
            return 100 + 29900 / (1 + Math.Pow(50 / conc, 1.2));
        }

        /// <summary>
        /// A slide of 16 arrays (blocks 1..16: the layout's Standard1..8 and Unknown1..8), each with IL6 spotted four
        /// times; the standards are a threefold series from the protein's top concentration (1000).
        /// </summary>
        private string ScannerFile(Func<int, double> concOfBlock, int blocks = 16)
        {
            var text = new StringBuilder("ATF\t1.0\n\"Block\"\t\"Column\"\t\"Row\"\t\"F532 Median - B532\"\n");
            for (int block = 1; block <= blocks; block++)
                for (int row = 1; row <= 2; row++)
                    for (int column = 1; column <= 2; column++)
                        text.AppendFormat(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3:R}\n", block, column, row, Signal(concOfBlock(block)) * (1 + 0.01 * (row - column)));
            var path = Path.Combine(folder, "slide.txt");
            File.WriteAllText(path, text.ToString().TrimEnd('\n'));
            return path;
        }

        private string MultiplexRun(string uploadedPath)
        {
            var layout = string.Join(",", Enumerable.Range(1, 8).Select(g => "2," + g).Concat(Enumerable.Range(1, 8).Select(g => "5," + g)));
            var readings = string.Join("\n", Enumerable.Range(0, 4).Select(_ => "0 0 0 0"));
            return RunDetailsXml(readings, layout, "").Replace("<Contents>", $"<Contents UploadedFilePath='{uploadedPath}'>");
        }

        private static string MultiplexAssay()
        {
            var settings = "<Multiplex xmlns='http://www.normerex/plugins'>"
                + "<BlockLayout Width='4' Height='4'>" + string.Join(",", Enumerable.Range(1, 16).Select(b => "Block " + b)) + "</BlockLayout>"
                + "<ArrayLayout Width='2' Height='2'>IL6,IL6,IL6,IL6</ArrayLayout>"
                + "<Proteins><Protein Name='IL6' Conc='1000' /></Proteins></Multiplex>";
            return AssayXml(4, 4, "Multiplex").Replace("<PlugIn Type='Multiplex' />", "<PlugIn Type='Multiplex'>" + settings + "</PlugIn>");
        }

        [Fact]
        public void MultiplexFitsEachAnalytesStandardSpotsAndReadsTheUnknownArraysConcentrations()
        {
            var unknowns = new[] { 500.0, 200, 100, 50, 20, 10, 5, 2 };
            var path = ScannerFile(block => block <= 8 ? 1000 / Math.Pow(3, block - 1) : unknowns[block - 9]);

            var report = RunPlugIn("AssayPlugIns.Multiplex", MultiplexAssay(), MultiplexRun(path), out bool built);

            // A chart, the fit's parameters and data, and the group table of the unknown arrays (type 5): each array's
            // four spots, their concentrations backed out of the 5PL fit of the standards, and the spots' SD.
            Assert.True(built);
            Assert.Equal(new[] { "Chart", "GroupTable", "GroupTable", "GroupTable" }, report.Root.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("IL6", (string)report.Root.Element("Chart").Attribute("Title"));
            var rows = report.Root.Elements("GroupTable").Single(t => (string)t.Attribute("Id") == "GroupTable").Elements("Row").ToList();
            Assert.Equal(Enumerable.Range(1, 8).Select(g => "Unknown" + g), rows.Select(r => r.Elements("Col").ElementAt(1).Value));
            for (int i = 0; i < 8; i++)
            {
                var cols = rows[i].Elements("Col").ToList();
                Assert.Equal(4, cols[4].Elements("Rep").Count());
                Assert.InRange(double.Parse(cols[5].Value, CultureInfo.InvariantCulture), unknowns[i] * 0.98, unknowns[i] * 1.02);
                Assert.True(double.Parse(cols[6].Value, CultureInfo.InvariantCulture) > 0);
            }
        }

        [Fact]
        public void MultiplexAdvisesAndBuildsNoReportWhenTheSlideHasFewerBlocksThanTheLayout()
        {
            var path = ScannerFile(block => 100, blocks: 15);

            var report = RunPlugIn("AssayPlugIns.Multiplex", MultiplexAssay(), MultiplexRun(path), out bool built, logAdvice: true);

            Assert.False(built);
            Assert.Null(report);
            Assert.Contains(loggedErrors, e => e.Contains("Imported data does not match layout and does not contain 16 blocks - it contains 15 blocks"));
        }

        private XDocument RunPlugIn(string className, string assayXml, string runDetailsXml, out bool built, bool logAdvice = false)
        {
            return PlugInProxyRunner.Run(folder, loggedErrors, className, assayXml, runDetailsXml, out built, logAdvice);
        }

        private static string RunDetailsXml(string readings, string layout, string tableData, string transNums = "1")
        {
            return $@"<AssayRunDetails>
  <Assay ArrayTransNums='{transNums}'>
    <UserData>
      <RawData IsGridMode='true' NumPlates='1'><Contents>{readings}</Contents></RawData>
      <Layout IsMultiple='false' Type='Default'><Data>{layout}</Data></Layout>
      {tableData}
    </UserData>
  </Assay>
</AssayRunDetails>";
        }

        /// <summary>
        /// The protocol's layout lists every sample type the plug-ins order their groups by.
        /// </summary>
        private static string AssayXml(int width, int height, string plugIn)
        {
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 27, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "Blank" }, { 4, "Control" }, { 5, "Unknown" } };
            var types = new StringBuilder();
            foreach (var id in ids)
                types.AppendFormat("<SampleType Id='{0}' Name='{1}' Colour='White' />", id, names.TryGetValue(id, out var name) ? name : "Type" + id);
            return $"<assay><Layouts Width='{width}' Height='{height}'><SampleTypes>{types}</SampleTypes></Layouts><PlugIn Type='{plugIn}' /></assay>";
        }
    }
}
