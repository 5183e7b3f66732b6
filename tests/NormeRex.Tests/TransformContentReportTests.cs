namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.CurveFits;
    using NormeRex.CurveFits.Data;
    using NormeRex.Data.Xml;
    using Xunit;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// A transform contents report item (TransformContentGenerator): a protocol with a standard curve fit step, run
    /// through the MatrixTransform plug-in loaded by AnalysisPlugInProxy, whose report asks for the step's
    /// coefficients table and chart; the stored report holds them with the fitted coefficients and the standards read.
    /// </summary>
    public class TransformContentReportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformContentReportTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        public TransformContentReportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheStoredReportHoldsTheStepsCoefficientsTableAndChart()
        {
            var standards = new CurveFitData(Concentrations.Select(x => new CurveFitData.CurveFitDataPoint(x, FourPL(x))));
            var fit = CurveFitFactory.Create("4PL", "", standards);
            Assert.True(fit.Fit().Success);

            var report = RunPlugIn(Assay(includeChart: true));

            Assert.Equal("Standard curve", Element(report, "TC1Title").Value);
            // The coefficients table: each coefficient's name and its fitted value.
            var rows = Element(report, "TC1Coefficients").Elements(Ns + "Row").Select(r => r.Elements(Ns + "Col").Select(c => c.Value.Trim()).ToArray()).ToList();
            Assert.Equal(new[] { "a", "b", "c", "d" }, rows.Select(r => r[0]));
            foreach (var row in rows)
                Assert.Equal(fit.FitParameters.First(p => p.Parameter == row[0]).Value, double.Parse(row[1], CultureInfo.InvariantCulture), 4);
            Assert.Equal(50.0, double.Parse(rows[2][1], CultureInfo.InvariantCulture), 3);
            // The chart: the standards as read.
            var points = Element(report, "TC1Curve").Descendants(Ns + "Series").Single(s => (string)s.Attribute("Name") == "Standard").Elements(Ns + "Point").ToList();
            Assert.Equal(Concentrations, points.Select(p => (double)p.Attribute("X")));
            Assert.Equal(Concentrations.Select(FourPL).ToArray(), points.Select(p => (double)p.Attribute("Y")).ToArray(), new Near());
        }

        // A content the item leaves out (Include false) has no element in the report; the others stand.
        [Fact]
        public void AContentTheItemExcludesIsLeftOutOfTheReport()
        {
            var report = RunPlugIn(Assay(includeChart: false));

            Assert.NotNull(Element(report, "TC1Coefficients"));
            Assert.Null(Element(report, "TC1Curve"));
        }

        private static readonly XNamespace Ns = "http://www.normerex.com/ReportSchema";

        private static XElement Element(XDocument report, string id) => report.Descendants().SingleOrDefault(e => (string)e.Attribute("Id") == id);

        /// <summary> The plug-in run on the standards read on the 4PL and the sample at 20, as the Analysis program runs it. </summary>
        private XDocument RunPlugIn(string assayXml)
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            Assert.True(MatrixTransformRun.RunPlugIn(folder, errors, assayXml, StandardCurveRunDetails(folder), reportPath));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
            return XDocument.Load(reportPath);
        }

        /// <summary>
        /// One endpoint reading, a 4PL standard curve fit of it (its chart and coefficients table), and a transform contents
        /// report item asking for the table and, if told, the chart.
        /// </summary>
        private static string Assay(bool includeChart)
        {
            var contents = new TransformContentReport
            {
                Id = "TC1",
                Title = "Standard curve",
                Content = new[]
                {
                    new TransformContentReportContent { ItemId = "Coefficients", Include = true },
                    new TransformContentReportContent { ItemId = "Curve", Include = includeChart },
                },
            };
            return StandardCurveAssay(
                new[]
                {
                    new TransformContentItem { Id = "Curve", Name = "Chart", Type = TransformContentItemType.Chart },
                    new TransformContentItem { Id = "Coefficients", Name = "CoefficientsTable", Type = TransformContentItemType.Table },
                },
                new ReportItemBase[] { contents });
        }
    }
}
