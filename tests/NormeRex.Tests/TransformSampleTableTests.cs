namespace NormeRex.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using NormeRex.Analysis.Context;
    using NormeRex.Analysis.Core;
    using NormeRex.Analysis.Serialization;
    using NormeRex.AnalysisPlugins.MatrixTransform;
    using NormeRex.Data;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.TransformDataCaching;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;
    using static AnswerFakes;

    /// <summary>
    /// A standard curve fit step's curve data table (068's report item generator factory, its sample table generator):
    /// the protocol calculated in 072's per-run container, the step's stored report content turned into a sample table.
    /// </summary>
    public class TransformSampleTableTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformSampleTableTests_" + Guid.NewGuid().ToString("N"));

        private static readonly double[] Concentrations = { 1, 3, 10, 30, 100, 300, 1000 };

        public TransformSampleTableTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static double FourPL(double x) => 0.1 + (2.0 - 0.1) / (1 + Math.Pow(x / 50.0, -1.2));

        // The standards A1-D1 and A2-C2 at the concentrations 1 to 1000, read on a 4PL: each row gives a standard's defined
        // concentration, its reading and the concentration calculated back from the fitted curve.
        [Fact]
        public void AStandardCurveFitStepsCurveDataTableListsEachStandardWithItsCalculatedConcentration()
        {
            var readings = Concentrations.Select(FourPL).Concat(new[] { FourPL(20) }).Select(v => v.ToString("R", CultureInfo.InvariantCulture)).ToArray();
            var storage = new PluginsInputStorage(Assay(), RunDetailsFile(
                "Plate 1\nReading\n" + string.Join(" ", readings.Take(4)) + "\n" + string.Join(" ", readings.Skip(4)) + "\n"));
            var data = new ProcessorDataFactory(Fake<IRootMacroSource>()).Create(storage.Assay, storage.AssayRunDetails, storage.Containers, storage.FieldContainers, false);
            var dependencies = Fake<IAnalysisDependencies>(("get_Log", _ => Fake<ILog>()), ("get_SaamService", _ => Fake<IAnalysisSaamService>()));
            ICalculationLoggerBase logger = null;
            logger = Fake<ICalculationLoggerBase>(("Write", _ => logger));

            using (var container = new AnalysisDependencyContainer(dependencies, data, new CalculationLogService().Start()))
            {
                container.Resolve<MatrixTransformAnalysisProcessor>().Process();

                var content = container.Resolve<AnalysisSessionData>().ReportContent.Single(c => c.ID == "Calibrators");
                var linked = new LinkedTransformReportContent(content, new TransformContentReportContent { Include = true, ItemId = "Calibrators" });
                var generator = Assert.Single(container.Resolve<ITransformReportItemGeneratorFactory>().CreateTransformContentGenerators(new[] { linked }, 0, logger));
                var table = Assert.IsType<SampleTableData>(Assert.Single(generator.Generate("TransformContent1")));

                Assert.Equal("TransformContent1Calibrators", table.Id);
                var headers = table.ColumnHeaders.Select(h => h.HeaderName.Replace(Environment.NewLine, " ")).ToList();
                double[] Column(string header) => table.Rows.Select(r => double.Parse(r.Cells[headers.IndexOf(header)].Reps[0].Value, CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(Concentrations, Column("Conc. (Defined)"));
                Assert.Equal(Concentrations.Select(FourPL).ToArray(), Column("Reading"), new Near(1e-5));
                Assert.Equal(Concentrations, Column("Conc (Calc.)"), new Near(1e-4));
            }
        }

        /// <summary> One endpoint reading, a 4PL standard curve fit of it (standards of type 2, calculated back with the samples), its curve data table asked for. </summary>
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
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
            });
            return assay.SerializeToString();
        }

        /// <summary> The run details as the analysis writes them for the plug-in: the standards of type 2 at 1-7, a sample at 8. </summary>
        private string RunDetailsFile(string readings)
        {
            const string Layout =
                "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
                "<SampleTypes><SampleType Id=\"2\" Name=\"Standard\" Colour=\"Red\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
                "<SingleLayoutLight NumPositions=\"8\"><LayoutPositions>" +
                "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"2\" Group=\"3\" />" +
                "<LayoutPos Id=\"4\" TypeId=\"2\" Group=\"4\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"5\" /><LayoutPos Id=\"6\" TypeId=\"2\" Group=\"6\" />" +
                "<LayoutPos Id=\"7\" TypeId=\"2\" Group=\"7\" /><LayoutPos Id=\"8\" TypeId=\"3\" Group=\"1\" />" +
                "</LayoutPositions></SingleLayoutLight></UserLayoutType>";
            var run = new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Layout = new AssayRunDetailsAssayUserDataLayout { UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(Layout) },
                        RawData = new AssayRunDetailsAssayUserDataRawData { Contents = new AssayRunDetailsAssayUserDataRawDataContents { Value = readings } },
                    },
                },
            };
            var path = Path.Combine(folder, "run1.assayRunDetails.xml");
            ModelSerializer.SerializeToFile(run, path);
            return path;
        }

        private sealed class Near : System.Collections.Generic.IEqualityComparer<double>
        {
            private readonly double relative;

            public Near(double relative)
            {
                this.relative = relative;
            }

            public bool Equals(double x, double y) => Math.Abs(x - y) <= relative * Math.Max(1.0, Math.Abs(x));

            public int GetHashCode(double obj) => 0;
        }
    }
}
