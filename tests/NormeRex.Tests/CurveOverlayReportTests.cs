namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Data.Xml;
    using Xunit;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// A curve overlay report item (CurveOverlayGenerator and Charting's overlay builders) of a protocol with a
    /// standard curve fit step, calculated through the MatrixTransform plug-in loaded by AnalysisPlugInProxy:
    /// the stored report holds the overlay chart with the fitted curve and its evaluation.
    /// </summary>
    public class CurveOverlayReportTests : IClassFixture<XDisplayFixture>, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "CurveOverlayReportTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        public CurveOverlayReportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // The overlay of the standard curve step's curve: its series follows the fitted 4PL, and its evaluation of y at
        // x = 50 (the curve's midpoint) gives the fitted value there.
        [Fact]
        public void TheStoredReportHoldsTheOverlaidStandardCurveAndItsEvaluation()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            var overlay = new CurveOverlayReport
            {
                Id = "CO1",
                Title = "Overlay",
                Curves = new[] { new CurveOverlayReportCurve { TransformNum = 1, TransformNumSpecified = true, Name = "Standards" } },
                Evaluations = new[] { new CurveEvaluation { Type = CurveEvaluationType.CalcY, Expression = "50", Name = "Mid", Description = "y at 50", Plot = true, PlotSpecified = true } },
            };

            var built = RunPlugIn(Assay(overlay), reportPath);

            Assert.True(errors.Count == 0, string.Join("\n", errors));
            Assert.True(built);
            var report = XDocument.Load(reportPath);
            var chart = report.Descendants().First(e => e.Name.LocalName == "Chart" && (string)e.Attribute("Id") == "CO1");
            var curve = Points(chart, "Standards");
            Assert.True(curve.Count > 10);
            Assert.All(curve, p => Assert.Equal(FourPL(p.X), p.Y, 3));
            // The evaluated point, drawn with its guide lines to the axes.
            var evaluated = Points(chart, "Mid")[1];
            Assert.Equal(50, evaluated.X);
            Assert.Equal(FourPL(50), evaluated.Y, 3);
            Assert.Contains("1.05000", report.Descendants().Where(e => (string)e.Attribute("Id") == "EvaluationTableCO1").Select(e => e.Value).Single());
        }

        // A curve of a container the run does not have is left out with a notice naming the element; with no curve left,
        // the overlay is not in the report.
        [Fact]
        public void ACurveOfAContainerTheRunLacksIsLeftOutWithANotice()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            var overlay = new CurveOverlayReport
            {
                Id = "CO1",
                Curves = new[] { new CurveOverlayReportCurve { TransformNum = 1, TransformNumSpecified = true, Name = "Standards", Container = 3 } },
            };

            Assert.True(RunPlugIn(Assay(overlay), reportPath));

            Assert.Contains("Notice: For Curve Overlay report element CO1: Curve container is out of valid containers range.", errors);
            Assert.DoesNotContain(XDocument.Load(reportPath).Descendants(), e => (string)e.Attribute("Id") == "CO1");
        }

        private static List<(double X, double Y)> Points(XElement chart, string series)
        {
            return chart.Descendants().Single(e => e.Name.LocalName == "Series" && (string)e.Attribute("Name") == series)
                .Elements().Where(e => e.Name.LocalName == "Point")
                .Select(p => (double.Parse((string)p.Attribute("X"), CultureInfo.InvariantCulture), double.Parse((string)p.Attribute("Y"), CultureInfo.InvariantCulture))).ToList();
        }

        /// <summary> The plug-in run on the standards read on the 4PL and the sample at 20, as the Analysis program runs it. </summary>
        private bool RunPlugIn(string assayXml, string reportPath) => MatrixTransformRun.RunPlugIn(folder, errors, assayXml, StandardCurveRunDetails(folder), reportPath);

        /// <summary> One endpoint reading, a 4PL standard curve fit of it (standards of type 2), and the report item given. </summary>
        private static string Assay(ReportItemBase item) => StandardCurveAssay(null, new[] { item });
    }
}
