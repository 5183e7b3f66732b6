namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using Xunit;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// A standard curve fit step's curve data table in a transform contents report item (068's report item generator
    /// factory, its sample table generator): the protocol run through 072's MatrixTransform plug-in loaded by 028's
    /// AnalysisPlugInProxy; the stored report lists each standard with its reading and its calculated concentration.
    /// </summary>
    public class TransformSampleTableTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformSampleTableTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        private static readonly double[] Concentrations = { 1, 3, 10, 30, 100, 300, 1000 };

        // The standards of type 2 at 1-7, a sample at 8.
        private const string Layout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"2\" Name=\"Standard\" Colour=\"Red\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"8\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"2\" Group=\"3\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"2\" Group=\"4\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"5\" /><LayoutPos Id=\"6\" TypeId=\"2\" Group=\"6\" />" +
            "<LayoutPos Id=\"7\" TypeId=\"2\" Group=\"7\" /><LayoutPos Id=\"8\" TypeId=\"3\" Group=\"1\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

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
            Assert.True(MatrixTransformRun.RunPlugIn(folder, errors, Assay(), RunDetailsFile(folder, Layout, FourPLReadings(Concentrations)), reportPath));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
            return XDocument.Load(reportPath);
        }

        /// <summary> One endpoint reading, a 4PL standard curve fit of it (standards of type 2, calculated back with the samples), its curve data table asked for in a transform contents report item. </summary>
        private static string Assay()
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 4, Height = 2 },
                Measurements = new[] { new NormeRex.Data.Xml.Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"2,3\" />");
            settings.Item = new StandardCurveFitSettings
            {
                StandardType = 2,
                Concentrations = string.Join(",", Concentrations),
                FitMethod = FitMethod.Item4PL,
                FitToStandard = MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points,
                CalculateFrom = CurveFitCalculateFrom.Replicates,
            };
            var item = new TransformContentItem { Id = "Calibrators", Name = "CurveDataTable", Type = TransformContentItemType.Table };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.StandardCurveFit,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Conc" } } },
                            Settings = settings,
                            ReportContent = new NormeRex.Data.Xml.TransformReportContent { Item = new[] { item } },
                        },
                    },
                },
                Report = new MatrixTransformAnalysisReport
                {
                    FontName = "Arial",
                    FontSize = 9,
                    Items = new ReportItemBase[] { new TransformContentReport { Id = "TC1", Content = new[] { new TransformContentReportContent { ItemId = "Calibrators", Include = true } } } },
                },
            });
            return assay.SerializeToString();
        }
    }
}
