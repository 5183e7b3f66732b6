namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using NormeRex.Analysis.Context;
    using NormeRex.Analysis.Core;
    using NormeRex.Analysis.Core.Generators;
    using NormeRex.Analysis.Serialization;
    using NormeRex.AnalysisPlugins.MatrixTransform;
    using NormeRex.Analysis.Core.ReportContents;
    using NormeRex.CurveFits;
    using NormeRex.CurveFits.Data;
    using NormeRex.Data;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.CalculationLogging;
    using NormeRex.PlugIns.Fitting;
    using NormeRex.PlugIns.TransformDataCaching;
    using Xunit;
    using static AnswerFakes;
    using static MatrixTransformRun;

    /// <summary>
    /// The report item generator factory turns a fitted standard curve's equation (MathML with the fitted
    /// coefficients) and its curve fit table into report data, the coefficients those of a 4PL fitted by the curve fits; a
    /// cluster analysis step's summary report (the transform report generator factory, as the processor runs it in the
    /// MatrixTransform plug-in's per-run container) charts each cluster of positions; a standard curve fit step's
    /// summary report charts the standards and the fitted curve, with its coefficients table and its equation; a
    /// dose-response step's charts each sample group's fitted curve.
    /// </summary>
    public class TransformSummaryReportsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransformSummaryReportsTests_" + Guid.NewGuid().ToString("N"));

        public TransformSummaryReportsTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static List<ITableData> Convert(params IReportContent[] contents)
        {
            ICalculationLoggerBase logger = null;
            logger = Fake<ICalculationLoggerBase>(("Write", _ => logger));
            var factory = new TransformReportItemGeneratorFactory(new AnalysisSessionData(), Fake<IGeneratorContext>());
            return factory.ConvertTransformContent(contents, logger).ToList();
        }

        [Fact]
        public void AStandardCurvesEquationAndCoefficientsTableCarryTheFittedCoefficients()
        {
            var standards = new CurveFitData(Concentrations.Select(x => new CurveFitData.CurveFitDataPoint(x, FourPL(x))));
            var fit = CurveFitFactory.Create("4PL", "", standards);
            Assert.True(fit.Fit().Success);
            double Coefficient(string name) => fit.FitParameters.First(p => p.Parameter == name).Value;
            Assert.Equal(50.0, Coefficient("c"), 2);

            var result = TransformCurveFitResult.Success(fit.GoodnessMeasures, fit.FitParameters, standards);
            var table = new SimpleCurveFitTable("Coefficients")
            {
                Headers = new List<string> { "Parameter", "Value" },
                FormatParametersOrder = new List<string> { "Parameter", "Value" },
            };
            table.StringColumns["Parameter"] = fit.FitParameters.Select(p => p.Parameter).ToList();
            table.DoublesColumns["Value"] = fit.FitParameters.Select(p => p.Value).ToList();

            var data = Convert(new EquationContent("Equation", result, EquationType.FitEquationWithValues, FitMethod.Item4PL), table);

            // y = d + (a - d) / (1 + (x / c)^b), the fitted values in the placeholders.
            var equation = Assert.IsType<EquationData>(data[0]);
            var values = Regex.Matches(equation.MathMLString, "<mi>([^<]+)</mi>").Cast<Match>().Select(m => m.Groups[1].Value)
                .Where(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(new[] { "d", "a", "d", "c", "b" }.Select(Coefficient).ToArray(), values, new Near(1e-4));
            // Its inverse, x = c ((a - d) / (y - d) - 1)^(1 / b): c multiplies the power and is not in its base.
            var inverse = Assert.IsType<EquationData>(Assert.Single(Convert(new EquationContent("Inverse", result, EquationType.FitEquationInverse, FitMethod.Item4PL))));
            Assert.Contains("<mi>x</mi><mo>=</mo><mi>c</mi><msup><mrow><mfenced", inverse.MathMLString);

            var rows = Assert.IsType<SampleTableData>(data[1]);
            Assert.Equal(new[] { "Parameter", "Value" }, rows.ColumnHeaders.Select(h => h.HeaderName));
            Assert.Equal(fit.FitParameters.Select(p => p.Parameter), rows.Rows.Select(r => r.Cells[0].Reps[0].Value));
            Assert.Equal(fit.FitParameters.Select(p => p.Value).ToArray(),
                rows.Rows.Select(r => double.Parse(r.Cells[1].Reps[0].Value, CultureInfo.InvariantCulture)).ToArray(), new Near(1e-4));
        }

        [Fact]
        public void AFitThatDidNotConvergeShowsNoEquation()
        {
            var data = Convert(new EquationContent("Equation", TransformCurveFitResult.Failed("no fit"), EquationType.FitEquationWithValues, FitMethod.Item4PL));

            Assert.Empty(data);
        }

        [Fact]
        public void AClusterAnalysisStepsSummaryReportChartsEachClusterOfPositions()
        {
            var storage = new PluginsInputStorage(ClusterAssay(), RunDetailsFile(folder, ClusterLayout, "Plate 1\nReading\n1 2 3\n40 50 60\n"));
            var data = new ProcessorDataFactory(Fake<IRootMacroSource>()).Create(storage.Assay, storage.AssayRunDetails, storage.Containers, storage.FieldContainers, false);
            var dependencies = Fake<IAnalysisDependencies>(("get_Log", _ => Fake<ILog>()), ("get_SaamService", _ => Fake<IAnalysisSaamService>()));

            using (var container = new AnalysisDependencyContainer(dependencies, data, new CalculationLogService().Start()))
            {
                container.Resolve<MatrixTransformAnalysisProcessor>().Process();

                var chart = Assert.Single(container.Resolve<AnalysisSessionData>().ReportContent.OfType<ChartContent>());
                Assert.Equal("Clusters", chart.ID);
                var groups = chart.Series.Where(s => s.Name.StartsWith("Group") && s.Point?.Length > 0).ToList();
                Assert.Equal(new[] { "Group 1", "Group 2" }, groups.Select(g => g.Name));
                Assert.Equal(new[] { 1.0, 2.0, 3.0 }, groups[0].Point.Select(p => double.Parse(p.X, CultureInfo.InvariantCulture)));
                Assert.Equal(new[] { 40.0, 50.0, 60.0 }, groups[1].Point.Select(p => p.Y));
                // Each position has its own series, named by its position.
                Assert.Equal(new[] { "A1", "A2", "A3", "B1", "B2", "B3" }, chart.Series.Where(s => !s.Name.StartsWith("Group")).Select(s => s.Name));
            }
        }

        [Fact]
        public void AStandardCurveFitStepsSummaryReportChartsTheFittedCurveWithItsCoefficientsAndEquation()
        {
            // The standards A1-D1 and A2-C2 at the concentrations 1 to 1000, read on a 4PL; D2 a sample.
            var storage = new PluginsInputStorage(StandardCurveAssay(
                new[]
                {
                    new TransformContentItem { Id = "Curve", Name = "Chart", Type = TransformContentItemType.Chart },
                    new TransformContentItem { Id = "Coefficients", Name = "CoefficientsTable", Type = TransformContentItemType.Table },
                    new TransformContentItem { Id = "Equation", Name = "FitEquationWithValues", Type = TransformContentItemType.Equation },
                },
                null), StandardCurveRunDetails(folder));
            var data = new ProcessorDataFactory(Fake<IRootMacroSource>()).Create(storage.Assay, storage.AssayRunDetails, storage.Containers, storage.FieldContainers, false);
            var dependencies = Fake<IAnalysisDependencies>(("get_Log", _ => Fake<ILog>()), ("get_SaamService", _ => Fake<IAnalysisSaamService>()));

            var standards = new CurveFitData(Concentrations.Select(x => new CurveFitData.CurveFitDataPoint(x, FourPL(x))));
            var fit = CurveFitFactory.Create("4PL", "", standards);
            Assert.True(fit.Fit().Success);

            using (var container = new AnalysisDependencyContainer(dependencies, data, new CalculationLogService().Start()))
            {
                container.Resolve<MatrixTransformAnalysisProcessor>().Process();

                var contents = container.Resolve<AnalysisSessionData>().ReportContent;
                double Coefficient(string name) => fit.FitParameters.First(p => p.Parameter == name).Value;
                double Fitted(double x) => Coefficient("d") + (Coefficient("a") - Coefficient("d")) / (1 + Math.Pow(x / Coefficient("c"), Coefficient("b")));

                // The chart: the standards as read, and the fitted curve through them.
                var chart = contents.OfType<ChartContent>().Single(c => c.ID == "Curve");
                var standardsSeries = chart.Series.Single(s => s.Name == "Standard");
                Assert.Equal(Concentrations, standardsSeries.Point.Select(p => double.Parse(p.X, CultureInfo.InvariantCulture)));
                Assert.Equal(Concentrations.Select(FourPL).ToArray(), standardsSeries.Point.Select(p => p.Y).ToArray(), new Near(1e-6));
                var curve = chart.Series.Single(s => s.Name == "4PL");
                Assert.True(curve.Point.Length > 10);
                Assert.All(curve.Point, p => Assert.Equal(Fitted(double.Parse(p.X, CultureInfo.InvariantCulture)), p.Y, new Near(1e-4)));

                // The curve fit table: the coefficients of the 4PL fitted to the standards.
                var table = contents.OfType<SimpleCurveFitTable>().Single(c => c.ID == "Coefficients");
                Assert.Equal(new[] { "Coefficient", "Value" }, table.Headers.Take(2));
                Assert.Equal(new[] { "a", "b", "c", "d" }, table.StringColumns["Coefficient"]);
                Assert.Equal(new[] { "a", "b", "c", "d" }.Select(Coefficient).ToArray(), table.DoublesColumns["Value"].ToArray(), new Near(1e-6));
                Assert.Equal(50.0, table.DoublesColumns["Value"][2], 3);

                // The equation: the fitted 4PL's, with its values.
                var equation = contents.OfType<EquationContent>().Single(c => c.ID == "Equation");
                Assert.Equal(EquationType.FitEquationWithValues, equation.EquationType);
                Assert.Equal(FitMethod.Item4PL, equation.Equation);
                var mathMl = Assert.IsType<EquationData>(Assert.Single(Convert(equation))).MathMLString;
                var values = Regex.Matches(mathMl, "<mi>([^<]+)</mi>").Cast<Match>().Select(m => m.Groups[1].Value)
                    .Where(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(new[] { "d", "a", "d", "c", "b" }.Select(Coefficient).ToArray(), values, new Near(1e-4));
            }
        }

        [Fact]
        public void ADoseResponseStepsSummaryReportChartsEachSampleGroupsCurve()
        {
            // Group 1 on y = 10x + 5, group 2 on y = 20x, at the doses 1, 2 and 4.
            var storage = new PluginsInputStorage(DoseResponseAssay(), RunDetailsFile(folder, DoseLayout, "Plate 1\nReading\n15 25 45 0\n20 40 80 0\n"));
            var data = new ProcessorDataFactory(Fake<IRootMacroSource>()).Create(storage.Assay, storage.AssayRunDetails, storage.Containers, storage.FieldContainers, false);
            var dependencies = Fake<IAnalysisDependencies>(("get_Log", _ => Fake<ILog>()), ("get_SaamService", _ => Fake<IAnalysisSaamService>()));

            using (var container = new AnalysisDependencyContainer(dependencies, data, new CalculationLogService().Start()))
            {
                container.Resolve<MatrixTransformAnalysisProcessor>().Process();

                var chart = container.Resolve<AnalysisSessionData>().ReportContent.OfType<ChartContent>().Single(c => c.ID == "Curves");
                double X(ReportChartSeriesPoint p) => double.Parse(p.X, CultureInfo.InvariantCulture);

                // Each group's responses at its doses, and its fitted line through them.
                Assert.Equal(new[] { 15.0, 25, 45 }, chart.Series.Single(s => s.Name == "Sample1").Point.Select(p => p.Y));
                Assert.Equal(new[] { 20.0, 40, 80 }, chart.Series.Single(s => s.Name == "Sample2").Point.Select(p => p.Y));
                var group1 = chart.Series.Single(s => s.Name == "Linear Regression(Sample1)");
                var group2 = chart.Series.Single(s => s.Name == "Linear Regression(Sample2)");
                Assert.Equal(new[] { 1.0, 4.0 }, new[] { X(group1.Point.First()), X(group1.Point.Last()) });
                Assert.All(group1.Point, p => Assert.Equal(10 * X(p) + 5, p.Y, new Near(1e-5)));
                Assert.All(group2.Point, p => Assert.Equal(20 * X(p), p.Y, new Near(1e-5)));
            }
        }

        /// <summary> One endpoint reading, a dose-response step of it (a linear fit a sample group), its chart asked for. </summary>
        private static string DoseResponseAssay()
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 4, Height = 2 },
                Measurements = new[] { new NormeRex.Data.Xml.Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" />");
            settings.Item = new DoseResponseCurvesSettings { Type = "3", Doses = "1,2,4", ResponseForDoseCalculation = "35", FitMethod = FitMethod.LinearRegression };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.DoseResponseCurves,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Dose" } } },
                            Settings = settings,
                            ReportContent = new NormeRex.Data.Xml.TransformReportContent
                            {
                                Item = new[]
                                {
                                    new TransformContentItem { Id = "Curves", Name = "Chart", Type = TransformContentItemType.Chart },
                                },
                            },
                        },
                    },
                },
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
            });
            return assay.SerializeToString();
        }

        // A 4 x 2 plate: sample groups (type 3) at 1-3 and 5-7, one position a dose; 4 and 8 unused.
        private const string DoseLayout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"1\" />" +
            "<LayoutPos Id=\"5\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"7\" TypeId=\"3\" Group=\"2\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        /// <summary> One endpoint reading, one cluster analysis step of it against itself into two clusters, its chart asked for. </summary>
        private static string ClusterAssay()
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new NormeRex.Data.Xml.Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.ClusterAnalysis,
                            Matrices = new TransformMatrices
                            {
                                Input = new[] { new InputMatrix { Id = "Raw1" }, new InputMatrix { Id = "Raw1" } },
                                Output = new[] { new OutputMatrix { Id = "Cluster" } },
                            },
                            Settings = new TransformSettings { Item = new TransformSettingsClusterAnalysis { ClusterCount = "2" } },
                            ReportContent = new NormeRex.Data.Xml.TransformReportContent { Item = new[] { new TransformContentItem { Id = "Clusters", Name = "Chart", Type = TransformContentItemType.Chart } } },
                        },
                    },
                },
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
            });
            return assay.SerializeToString();
        }

        // A 3 x 2 plate of samples (type 3), each its own group.
        private const string ClusterLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"3\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"4\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"5\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"6\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";
    }
}
