namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using ClosedXML.Excel;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Logging;
    using NormeRex.ReportXmlConversion;
    using Xunit;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// The report items of a calculated protocol (ReportGeneratorFactory and its generators): the protocol runs
    /// through the MatrixTransform plug-in, loaded by AnalysisPlugInProxy as the Analysis program loads it, and
    /// its stored report holds each item the protocol's report asks for.
    /// </summary>
    public class ReportGeneratorItemsTests : IClassFixture<XDisplayFixture>, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ReportGeneratorItemsTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        // A 3 x 2 plate, all six positions samples (type 3), two replicates a group.
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"3\" Group=\"1\" /><LayoutPos Id=\"3\" TypeId=\"3\" Group=\"2\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"3\" Group=\"2\" /><LayoutPos Id=\"5\" TypeId=\"3\" Group=\"3\" /><LayoutPos Id=\"6\" TypeId=\"3\" Group=\"3\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        private const string Readings = "Plate 1\nReading\n10 20 30\n40 50 60\n";

        public ReportGeneratorItemsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // The report asks for a matrix table, an evaluation table, a sample table and a scatter plot of the readings
        // against the flagged output: each stands in the stored report with what the calculation gave.
        [Fact]
        public void TheStoredReportHoldsEachItemWithTheCalculatedValues()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");

            var built = RunPlugIn(Assay(ReportItems()), reportPath);

            Assert.True(errors.Count == 0, string.Join("\n", errors));
            Assert.True(built);
            var report = XDocument.Load(reportPath);
            Assert.Contains(20d, Numbers(report, "MT1"));
            Assert.Contains(60d, Numbers(report, "MT1"));
            Assert.Contains(42d, Numbers(report, "ET1"));
            Assert.True(Numbers(report, "ST1").Contains(30d), string.Join(" ", Values(report, "ST1")));
            Assert.NotEmpty(Values(report, "SP1"));
        }

        // The stored report of a matrix table and a sample table, exported through the report converter to a workbook,
        // holds the readings.
        [Fact]
        public void TheExportedWorkbookHoldsTheMatrixAndSampleTablesValues()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            Assert.True(RunPlugIn(Assay(ReportItems().Where(i => i is MatrixTableReport || i is SampleTableReport).ToArray()), reportPath));
            var output = Path.Combine(folder, "run1.xlsx");

            IXmlReportConverter converter = new XmlConverter(new Log());
            converter.Convert(ModelSerializer.DeserializeFile<Report>(reportPath),
                new ReportConversionParameters { XmlReportPath = reportPath, OutputFilePath = output, Format = FileSaveFormat.Xlsx });

            using (var book = new XLWorkbook(output))
            {
                var cells = book.Worksheets.SelectMany(s => s.CellsUsed()).Select(c => c.GetString().Trim()).ToList();
                Assert.Contains("40", cells);
                Assert.Contains("50", cells);
                var title = book.Worksheets.SelectMany(s => s.CellsUsed()).First(c => c.GetString().Trim() == "Samples");
                var sampleCells = title.Worksheet.CellsUsed().Where(c => c.Address.RowNumber > title.Address.RowNumber).Select(c => c.GetString().Trim());
                Assert.True(sampleCells.Any(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && x == 30), string.Join(" ", sampleCells));
            }
        }

        // A protocol without a report section: the calculation stores the empty report.
        [Fact]
        public void AProtocolWithoutAReportStoresTheEmptyReport()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");

            Assert.True(RunPlugIn(Assay(null), reportPath), string.Join("\n", errors));

            Assert.Contains("(The report is empty.)", XDocument.Load(reportPath).Descendants().Select(e => e.Value.Trim()));
        }

        // A custom-columns sample table naming a matrix the protocol does not have: its generator refuses the
        // configuration and the calculation stops with a notice naming the report element.
        [Fact]
        public void AReportItemItsGeneratorRefusesStopsTheCalculationNamingTheItem()
        {
            var reportPath = Path.Combine(folder, "run1.report.xml");
            var table = new SampleTableCustomColumnsReport
            {
                Id = "Custom1",
                Title = "Custom",
                Items = new SampleTableColumnBase[] { new MatrixColumn { Name = "Missing", MatrixId = "NoSuchMatrix", HasContent = true } },
            };

            var built = RunPlugIn(Assay(new ReportItemBase[] { table }), reportPath);

            Assert.False(built);
            Assert.False(File.Exists(reportPath));
            Assert.Contains(errors, e => e.StartsWith("Notice: The data analysis could not be completed because there is a configuration error in the") && e.Contains("report element Custom1"));
        }

        private static ReportItemBase[] ReportItems()
        {
            return new ReportItemBase[]
            {
                new MatrixTableReport { Id = "MT1", Title = "Readings", Arrangement = MatrixTableReportArrangement.Separate, IncludeThumbPlots = true },
                new EvaluationsTableReport { Id = "ET1", Title = "Evaluations" },
                new SampleTableReport { Id = "ST1", Title = "Samples" },
                new ScatterPlotXYReport { Id = "SP1", Title = "Readings", XMatrixId = "Raw1", YMatrixId = "Out", Types = "3" },
            };
        }

        /// <summary> The texts and attribute values of the report's elements whose id starts with the item's. </summary>
        private static List<string> Values(XDocument report, string id)
        {
            return report.Descendants().Where(e => ((string)e.Attribute("Id"))?.StartsWith(id) == true)
                .SelectMany(e => e.DescendantsAndSelf())
                .SelectMany(e => e.Attributes().Select(a => a.Value).Concat(e.HasElements ? new string[0] : new[] { e.Value }))
                .Select(v => v.Trim()).ToList();
        }

        private static List<double> Numbers(XDocument report, string id)
        {
            return Values(report, id).Select(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : double.NaN).ToList();
        }

        /// <summary> The plug-in run on the plate's readings, as the Analysis program runs it. </summary>
        private bool RunPlugIn(string assayXml, string reportPath) => MatrixTransformRun.RunPlugIn(folder, errors, assayXml, RunDetailsFile(folder, PlateLayout, Readings), reportPath);

        /// <summary>
        /// The protocol: one endpoint reading, one Auto Flag transform flagging readings over 45, the two matrices' report
        /// settings (as the protocol wizard writes them; the readings' sample rows list each replicate), an evaluation table (6 * 7) and the report items given
        /// (no report section for null).
        /// </summary>
        private static string Assay(ReportItemBase[] items)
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
                Matrices = new[]
                {
                    new MatrixSettings { Id = "Raw1", Name = "Reading", Type = RawMatrixType.Endpoint, ReportContents = new MatrixReportContents { SampleTableReplicates = MatrixTransformAnalysisMatrixReportContentsSampleTableReplicates.List } },
                    new MatrixSettings { Id = "Out", Name = "Flagged", Type = RawMatrixType.Endpoint, ReportContents = new MatrixReportContents() },
                },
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
                EvaluationTables = new[]
                {
                    new EvaluationTable { Id = "ET1", Evaluation = new[] { new EvaluationTableEvaluation { Description = "Answer", Expression = "6 * 7", MatrixId = "Raw1" } } },
                },
                Report = items == null ? null : new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9, Items = items },
            });
            return assay.SerializeToString();
        }
    }
}
