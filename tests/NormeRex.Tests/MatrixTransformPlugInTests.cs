namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Analysis.Context;
    using NormeRex.Analysis.Core.ReportContents;
    using NormeRex.Analysis.Serialization;
    using NormeRex.AnalysisPlugins.MatrixTransform;
    using NormeRex.Data;
    using NormeRex.Data.Layout;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.CalculationLogging;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.TransformReportItemGeneration;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// The MatrixTransform analysis plug-in as the Analysis program runs it: AnalysisPlugInProxy
    /// creates it by assembly and class name through the plug-in factory, gives it the protocol and the run details file
    /// and a child of its container, and asks for its report; the plug-in reads the run (PluginsInputStorage), runs
    /// MatrixTransformAnalysisProcessor in its per-run container (AnalysisDependencyContainer) and saves the results
    /// (AnalysisResultSaver).
    /// </summary>
    public class MatrixTransformPlugInTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MatrixTransformPlugInTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        // A 3 x 2 plate, all six positions samples (type 3), two replicates a group.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        public MatrixTransformPlugInTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // A protocol with one Auto Flag transform (readings over 45) on a plate read 10 to 60: the plug-in builds its report
        // and saves the run's results beside it: the report (no report items: it says it is empty), the flagged positions in the evaluation results, the readings in the
        // calculated matrices.
        [Fact]
        public void ThePlugInRunsTheProtocolOnThePlatesReadingsAndSavesItsResults()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");

            var built = RunPlugIn(folder, errors, Assay(), RunDetailsFile(folder, PlateLayout, "Plate 1\nReading\n10 20 30\n40 50 60\n"), reportPath);

            Assert.Empty(errors);
            Assert.True(built);
            var text = Assert.IsType<ReportText>(Assert.Single(reportPath.DeserializeFile<Report>().Items));
            Assert.Equal(new[] { "(The report is empty.)" }, text.Text);
            var results = Path.Combine(folder, "run1.evaluationresult.xml").DeserializeFile<EvaluationResults>();
            Assert.Equal(new[] { 5, 6 }, results.Flagged.Points.Select(p => p.PosId));
            Assert.Contains("60", File.ReadAllText(Path.Combine(folder, "run1.matrix.txt")));
        }

        // Two macros of one name stop the run: the plug-in builds no report and the notice names the macros' error; the
        // log holds the processor's message.
        [Fact]
        public void ThePlugInShowsTheMacrosErrorAndBuildsNoReport()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            var macros = new[]
            {
                new MatrixTransformAnalysisMacro { Name = "Dose", Value = "1" },
                new MatrixTransformAnalysisMacro { Name = "Dose", Value = "2" },
            };

            var built = RunPlugIn(folder, errors, Assay(macros), RunDetailsFile(folder, PlateLayout, "Plate 1\nReading\n10 20 30\n40 50 60\n"), reportPath);

            Assert.False(built);
            Assert.False(File.Exists(reportPath));
            Assert.Equal(2, errors.Count);
            Assert.StartsWith("Notice: The data analysis could not be completed because there is a configuration error in the Macros.", errors[0]);
            Assert.EndsWith("All macros names should be unique.", errors[0]);
            Assert.Equal("All macros names should be unique.", errors[1]);
        }

        // The per-run container's report item generator factory (as a transform describes its analysis control) converts an
        // evaluation table into its report table under its own ID with its rows, a chart element into its chart and a sample
        // content into its sample table (the groups named from the layout, an empty value flagged).
        [Fact]
        public void TheRunsContentConverterGivesEvaluationTablesChartsAndSamplesTheirTables()
        {
            var storage = new PluginsInputStorage(Assay(), RunDetailsFile(folder, PlateLayout, "Plate 1\nReading\n10 20 30\n40 50 60\n"));
            var data = new ProcessorDataFactory(Fake<IRootMacroSource>()).Create(storage.Assay, storage.AssayRunDetails, storage.Containers, storage.FieldContainers, false);
            var dependencies = Fake<IAnalysisDependencies>(("get_Log", _ => Fake<ILog>()), ("get_SaamService", _ => Fake<IAnalysisSaamService>()));
            var evaluations = new NormeRex.Analysis.Core.ReportContents.EvaluationTable { ID = "Fit1" };
            evaluations.TableData.Rows.Add(new EvaluationTableData.Row { Description = "Slope", Expression = "a", Result = "2" });
            var chart = new ReportElementWithIdContent { ID = "Chart1", ReportElement = new ReportChart { Id = "Chart1" } };
            var samples = new SampleContent("Samples");
            samples.Headers.Add(new SampleContent.SampleContentHeader("Conc", "Conc."));
            samples[new LayoutDetails.SampleInfo(3, 2)].Columns.Add(new SampleContent.SampleContentColumn("Conc", "12.5"));
            samples[new LayoutDetails.SampleInfo(3, 3)].Columns.Add(new SampleContent.SampleContentColumn("Conc", ""));

            using (var container = new AnalysisDependencyContainer(dependencies, data, new CalculationLogService().Start()))
            {
                var tables = container.Resolve<ITransformReportItemGeneratorFactory>()
                    .ConvertTransformContent(new IReportContent[] { evaluations, chart, samples }, new CalculationLogService().Start()).ToList();

                Assert.Equal(3, tables.Count);
                var table = Assert.IsType<EvaluationTableData>(tables[0]);
                Assert.Equal("Fit1", table.Id);
                Assert.Equal("2", Assert.Single(table.Rows).Result);
                var element = Assert.IsType<ReportElementData>(tables[1]);
                Assert.IsType<ReportChart>(element.ReportElement);
                Assert.Equal("Chart1", element.Id);
                var sampleTable = Assert.IsType<SampleTableData>(tables[2]);
                Assert.Equal(new[] { "Sample", "Conc." }, sampleTable.ColumnHeaders.Select(h => h.HeaderName));
                Assert.Equal(new[] { "12.5", "Flagged" }, sampleTable.Rows.Select(r => r.Cells[1].Reps.Single().Value));
                Assert.Equal(new[] { "Sample2", "Sample3" }, sampleTable.Rows.Select(r => r.Cells[0].Reps.Single().Value));
            }
        }

        /// <summary> The protocol: one endpoint reading, one Auto Flag transform flagging readings over 45, the macros given. </summary>
        private static string Assay(MatrixTransformAnalysisMacro[] macros = null)
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"3\" FlagCascade=\"true\" />");
            settings.Item = new TransformSettingsAutoFlag { Value = "x > 45" };
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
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
                            ClassName = ClassName.AutoFlag,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Out" } } },
                            Settings = settings,
                        },
                    },
                },
                Macros = macros,
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9 },
            });
            return assay.SerializeToString();
        }
    }
}
