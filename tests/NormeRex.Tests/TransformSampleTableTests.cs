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
    /// A standard curve fit step's curve data table in a transform contents report item (the report item generator
    /// factory, its sample table generator): the protocol run through the MatrixTransform plug-in loaded by
    /// AnalysisPlugInProxy; the stored report lists each standard with its reading and its calculated concentration.
    /// </summary>
    public class TransformSampleTableTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformSampleTableTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        public TransformSampleTableTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // The standards A1-D1 and A2-C2 at the concentrations 1 to 1000, read on a 4PL: each row gives a standard's defined
        // concentration, its reading and the concentration calculated back from the fitted curve.
        [Fact]
        public void TheStoredReportListsEachStandardWithItsCalculatedConcentration()
        {
            var report = RunPlugIn();

            XNamespace ns = "http://www.normerex.com/ReportSchema";
            var table = report.Descendants().Single(e => (string)e.Attribute("Id") == "TC1Calibrators");
            var headers = table.Element(ns + "Header").Elements(ns + "Col").Select(c => c.Value.Replace("\n", " ").Trim()).ToList();
            Assert.Equal(new[] { "Calibrator", "Conc. (Defined)", "Reading", "Conc (Calc.)", "% Accuracy" }, headers);
            double[] Column(string header) => table.Elements(ns + "Row")
                .Select(r => double.Parse(r.Elements(ns + "Col").ElementAt(headers.IndexOf(header)).Value, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(Concentrations, Column("Conc. (Defined)"));
            Assert.Equal(Concentrations.Select(FourPL).ToArray(), Column("Reading"), new Near(1e-5));
            Assert.Equal(Concentrations, Column("Conc (Calc.)"), new Near(1e-4));
        }

        /// <summary> The plug-in run on the standards read on the 4PL and the sample at 20, as the Analysis program runs it. </summary>
        private XDocument RunPlugIn()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            Assert.True(MatrixTransformRun.RunPlugIn(folder, errors, Assay(), StandardCurveRunDetails(folder), reportPath));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
            return XDocument.Load(reportPath);
        }

        /// <summary> One endpoint reading, a 4PL standard curve fit of it (standards of type 2, calculated back with the samples), its curve data table asked for in a transform contents report item. </summary>
        private static string Assay()
        {
            var item = new TransformContentItem { Id = "Calibrators", Name = "CurveDataTable", Type = TransformContentItemType.Table };
            var report = new TransformContentReport { Id = "TC1", Content = new[] { new TransformContentReportContent { ItemId = "Calibrators", Include = true } } };
            return StandardCurveAssay(new[] { item }, new ReportItemBase[] { report }, "2,3");
        }
    }
}
