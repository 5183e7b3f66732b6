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
    /// More of AssayPlugIns' analysis plug-ins (the quality-control charts CUSUM and Levey-Jennings, the SIRT3
    /// inhibition assay) as the Analysis program runs them: AnalysisPlugInProxy creates the plug-in
    /// by assembly and class name through the plug-in factory, gives it the protocol and the run details
    /// file, builds the report and logs the plug-in's advice.
    /// </summary>
    public class AssayPlugIns2Tests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AssayPlugIns2Tests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> loggedErrors = new List<string>();

        public AssayPlugIns2Tests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CusumChartsTheCumulativeSumsOfThePlateAgainstThreeStandardDeviations()
        {
            // Eight readings of 10, then four of 14: the mean is 11.333, the sample SD 1.9695, so the slack is
            // 0.985 and the limits +-5.908; the upper sum grows by 1.682 a reading of 14.
            var report = RunPlugIn("AssayPlugIns.Cusum", AssayXml(6, 2, "Cusum"),
                RunDetailsXml("10 10 10 10 10 10\n10 10 14 14 14 14", Unknowns(12), ""), out bool built);

            Assert.True(built);
            var chart = Assert.Single(report.Root.Elements("Chart"));
            Assert.Equal("CUSUM", chart.Attribute("Title").Value);
            var upper = YValues(chart, "C +");
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 1.682, 3.364, 5.046, 6.728 }, upper.Select(y => Math.Round(y, 3)));
            Assert.All(YValues(chart, "Upper CUSUM"), y => Assert.Equal(5.908, y, 3));
            Assert.All(YValues(chart, "Lower CUSUM"), y => Assert.Equal(-5.908, y, 3));
            Assert.Equal(-2.789, YValues(chart, "C -")[7], 3);
        }

        [Fact]
        public void LeveyJenningsMarksTheReadingBeyondThreeStandardDeviationsAtTheUpperLimit()
        {
            // Eleven readings of 10 and one of 20 (the sixth): mean 10.833, SD 2.887, +3 SD = 19.494.
            var report = RunPlugIn("AssayPlugIns.LeveyJennings", AssayXml(6, 2, "LeveyJennings"),
                RunDetailsXml("10 10 10 10 10 20\n10 10 10 10 10 10", Unknowns(12), ""), out bool built);

            Assert.True(built);
            var chart = Assert.Single(report.Root.Elements("Chart"));
            var names = chart.Descendants("Series").Select(s => s.Attribute("Name").Value).ToList();
            Assert.Equal(new[] { "Data", "Above Range", "Mean", "+1 * SD", "-1 * SD", "+2 * SD", "-2 * SD", "+3 * SD", "-3 * SD" }, names);
            var above = chart.Descendants("Series").Single(s => s.Attribute("Name").Value == "Above Range").Elements("Point").Single();
            Assert.Equal("6", above.Attribute("X").Value);
            Assert.Equal(19.494, double.Parse(above.Attribute("Y").Value, CultureInfo.InvariantCulture), 3);
            Assert.Equal(10.833, YValues(chart, "Mean")[0], 3);
        }

        [Fact]
        public void Sirt3InterpolatesTheConcentrationOfHalfInhibitionFromTheBlankCorrectedActivities()
        {
            // Six NAD blanks (100 each, one a group) and six unknowns at 0, 1, 3, 10, 30 and 100 µM: corrected
            // 1000 (the initial activity), 900, 770, 500, 250, 90, so the inhibition is 0, 10, 23, 50, 75, 91 %.
            var layout = string.Join(",", Enumerable.Range(1, 6).Select(g => "3," + g).Concat(Enumerable.Range(1, 6).Select(g => "5," + g)));
            var report = RunPlugIn("AssayPlugIns.Sirt3", AssayXml(6, 2, "Sirt3"),
                RunDetailsXml("100 100 100 100 100 100\n1100 1000 870 600 350 190", layout, "<TableData>0,1,3,10,30,100</TableData>"), out bool built);

            Assert.True(built);
            var ic = report.Root.Elements("Text").Single().Value;
            Assert.Equal(10.0, double.Parse(ic.Substring("IC50 = ".Length), CultureInfo.CurrentCulture), 6);
            var table = report.Descendants("GroupTable").Single();
            Assert.Equal(new[] { "Sample", "Wells", "Conc.", "Raw", "Corrected", "%IA" }, table.Element("Header").Elements("Col").Select(c => c.Value).Skip(1));
            var inhibition = table.Elements("Row").Select(r => double.Parse(r.Elements("Col").Last().Value, CultureInfo.CurrentCulture)).ToArray();
            Assert.Equal(new[] { 0.0, 10, 23, 50, 75, 91 }, inhibition);
            // The chart shows the points the spline is fitted to: the rows from the third on.
            Assert.Equal(new[] { 23.0, 50, 75, 91 }, YValues(report.Root.Element("Chart"), "Smoothed Fit"));
            Assert.Empty(loggedErrors);
        }

        [Theory]
        [InlineData("1000 600 300", "1,10,100")]
        [InlineData("- 600 300", "0,10,100")]
        public void Sirt3AdvisesAndGivesNoReportWithoutAnUnknownAtConcentrationZero(string unknowns, string concentrations)
        {
            var layout = string.Join(",", Enumerable.Range(1, 3).Select(g => "3," + g).Concat(Enumerable.Range(1, 3).Select(g => "5," + g)));
            var report = RunPlugIn("AssayPlugIns.Sirt3", AssayXml(3, 2, "Sirt3"),
                RunDetailsXml("100 100 100\n" + unknowns, layout, "<TableData>" + concentrations + "</TableData>"), out bool built);

            Assert.False(built);
            Assert.Null(report);
            var advice = Assert.Single(loggedErrors);
            Assert.StartsWith("Plugin Advice Tip (Error): The analysis could not be performed.", advice);
            Assert.Contains("Inhibition Concentration of 0", advice);
        }

        private static string Unknowns(int count)
        {
            return string.Join(",", Enumerable.Range(1, count).Select(g => "5," + g));
        }

        private static double[] YValues(XElement chart, string series)
        {
            return chart.Descendants("Series").Single(s => s.Attribute("Name").Value == series).Elements("Point")
                .Select(p => double.Parse(p.Attribute("Y").Value, CultureInfo.InvariantCulture)).ToArray();
        }

        private XDocument RunPlugIn(string className, string assayXml, string runDetailsXml, out bool built)
        {
            return PlugInProxyRunner.Run(folder, loggedErrors, className, assayXml, runDetailsXml, out built);
        }

        private static string RunDetailsXml(string readings, string layout, string tableData)
        {
            return $@"<AssayRunDetails>
  <Assay ArrayTransNums='{(tableData == "" ? "" : "1")}'>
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
            var ids = Enumerable.Range(0, 20).Select(i => i * 100).Concat(new[] { 6464, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
            var names = new Dictionary<int, string> { { 1, "Unused" }, { 2, "Standard" }, { 3, "NAD" }, { 5, "Unknown" } };
            var types = new StringBuilder();
            foreach (var id in ids)
                types.AppendFormat("<SampleType Id='{0}' Name='{1}' Colour='White' />", id, names.TryGetValue(id, out var name) ? name : "Type" + id);
            return $"<assay><Layouts Width='{width}' Height='{height}'><SampleTypes>{types}</SampleTypes></Layouts><PlugIn Type='{plugIn}' /></assay>";
        }
    }
}
