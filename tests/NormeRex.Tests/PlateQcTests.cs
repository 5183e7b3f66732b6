namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NormeRex.Analysis.Serialization;
    using NormeRex.AnalysisPlugins.PlateQC;
    using NormeRex.AnalysisPlugins.PlateQC.Models;
    using NormeRex.Data;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Factory;
    using AnalysisResult = NormeRex.PlugIns.AnalysisResult;
    using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
    using Xunit;

    /// <summary>
    /// The plate QC plug-in (LiquidHandling), loaded as the analysis plug-in proxy loads the
    /// protocol's plug-in (PlugInFactory, by assembly path and class name), given the protocol and the run details
    /// file and asked for its XML report (App.LayoutRendering.PlateQcReportBuilder over PluginsInputStorage); and
    /// PluginsInputStorage mapping a run's table onto the protocol's analysis (TransformConfigurator) and its result saver.
    /// </summary>
    public class PlateQcTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "plateqc-" + Guid.NewGuid().ToString("N"));

        // A 3 x 2 plate, every well a sample of its own (type 5, groups 1 to 6).
        private const string PlateLayout =
            "<UserLayoutType><LayoutDimensions Width=\"3\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"1\" Name=\"Unused\" Colour=\"White\" /><SampleType Id=\"5\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"6\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"5\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"5\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"5\" Group=\"3\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"5\" Group=\"4\" /><LayoutPos Id=\"5\" TypeId=\"5\" Group=\"5\" /><LayoutPos Id=\"6\" TypeId=\"5\" Group=\"6\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        public PlateQcTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        // The plug-in loaded as the analysis loads the protocol's plug-in (by assembly path and class name), given a protocol
        // without its limits section and a run (layout and readings): it reads both, and the report builder refuses the
        // protocol before any statistics are reported. (A full run renders the plate's heat map, which needs an X display
        // under Mono, and its vector copy, which needs Windows' gdi32.)
        [Fact]
        public void ThePlateQcPlugInRefusesAProtocolWithoutItsLimits()
        {
            var plugIn = new PlugInFactory().LoadAndCreatePlugIn<IAnalysisPlugIn>(typeof(LiquidHandling).Assembly.Location,
                "NormeRex.AnalysisPlugins.PlateQC.LiquidHandling");
            var assay = PlateQcAssay();
            assay.sections = new assaySection[0];
            plugIn.StoreAssayXml(assay.SerializeToString());
            plugIn.LoadRunDetails(RunDetailsFile(Run(null, null)));
            var reportPath = Path.Combine(_root, "plate.report.xml");

            var error = Assert.Throws<ArgumentNullException>(() => plugIn.BuildXmlReport(reportPath));

            Assert.Equal("Cannot find section with \"THRESHOLD\" Id in *.assay.xml file.", error.ParamName);
            Assert.False(File.Exists(reportPath));
        }

        // The statistics report: a reading's limits and tables on its plate's sheet, a row marked pass or fail in
        // the table's colour and a row without a mark (no wells to count) yellow, the excluded wells in lines of at most 40
        // characters, and the heat map; a reading without statistics is left out.
        [Fact]
        public void TheStatisticsReportLaysOutEachReadingsTables()
        {
            var excluded = Enumerable.Range(1, 12).SelectMany(c => new[] { "A" + c, "B" + c }).ToList();
            var reading = new StatisticReportInfo
            {
                ContainerStats = new SequenceStats("105.0000", "11.66", StockImageType.Tick16),
                RowsStats = new Dictionary<int, SequenceStats> { { 1, new SequenceStats("100.0000", "0.00", StockImageType.Tick16) }, { 2, new SequenceStats("-", "-") } },
                ColsStats = new Dictionary<int, SequenceStats> { { 1, new SequenceStats("100.0000", "0.00", StockImageType.Tick16) } },
                Difference = new[] { new DifferenceGroupTableRowInfo { Well = "B3", Measurements = "130.0000", Difference = "19.23", StockImage = StockImageType.Cross16 } },
                ThresholdsStats = new Dictionary<string, KeyValuePair<string, double>> { { "PlatePcv", new KeyValuePair<string, double>("Plate %CV", 15) } },
                ExcludedPositions = excluded,
                HeatmapBitmapImagePath = "plate-img00.png",
            };
            var containers = new Containers<double>(new Container<double>(new[] { Readings(), Readings() }));

            var report = ReportCreator.CreateStatisticReport(new[] { reading, new StatisticReportInfo { ZMatrixNum = 1 } }, containers);

            var tables = report.Items.OfType<GroupTable>().ToDictionary(t => t.Id);
            Assert.All(tables.Values, table => Assert.Equal("Plate 1", table.SheetName));
            Assert.Equal(new[] { "LimitTable", "PlateAnalysisTable", "PositionAnalysisTable", "ColumnAnalysisTable", "RowAnalysisTable" }, tables.Keys);
            Assert.Equal(new[] { "B3", "130.0000", "19.23" }, Texts(tables["PositionAnalysisTable"].Row[0]));
            var rows = tables["RowAnalysisTable"].Row;
            Assert.Equal(new[] { "B", "-", "-" }, Texts(rows[1]));
            Assert.Equal("Yellow", rows[1].BackColour);
            Assert.NotEqual("Yellow", rows[0].BackColour);
            var lines = report.Items.OfType<ReportText>().Where(t => t.Id.StartsWith("ExcludedPositionsRow")).Select(t => t.Text[0]).ToList();
            Assert.Equal(2, lines.Count);
            Assert.All(lines, line => Assert.True(line.Length <= 40));
            Assert.Equal(string.Join(",", excluded), string.Concat(lines));
            Assert.Equal("plate-img00.png", report.Items.OfType<ReportImage>().Single().SourceBitmap);
        }

        // The storage gives the protocol's analysis the run's table: the standard curve of the transform the table's
        // number names takes the run's concentrations (the section's table holds standard concentrations).
        [Fact]
        public void TheStorageGivesTheRunsTableToTheStandardCurvesConcentrations()
        {
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings />");
            settings.Item = new StandardCurveFitSettings { Concentrations = "1,2" };
            var assay = PlateQcAssay();
            assay.sections = new[]
            {
                new assaySection
                {
                    id = assaySectionID.Transform,
                    ParamTable = new assaySectionParamTable { id = "Concs", TransNum = 1, TransNumSpecified = true, DataType = assaySectionParamTableDataType.StandardConcs, Data = "1,2" },
                },
                // a later section's parameter leaves the table's transform in place
                new assaySection { id = assaySectionID.Transform, ParamEntry = new[] { new assaySectionParamEntry { id = "Factor", Data = 2, TransNum = 2, TransNumSpecified = true } } },
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms { Transform = new[] { new Transform { ClassName = ClassName.StandardCurveFit, Settings = settings } } },
            });

            var storage = new PluginsInputStorage(assay.SerializeToString(), RunDetailsFile(Run("1", new[] { "5,10" })));

            var curve = Assert.IsType<StandardCurveFitSettings>(storage.Assay.GetMTAConfiguration().Transforms.Transform[0].Settings.Item);
            Assert.Equal("5,10", curve.Concentrations);
            Assert.Equal(6, storage.Containers[0][0].NumPositions);
        }

        // The run's value for a factor transform that has no settings in the protocol becomes its factor.
        [Fact]
        public void TheStorageGivesTheRunsValueToAFactorTransformWithoutSettings()
        {
            var assay = PlateQcAssay();
            assay.sections = new[]
            {
                new assaySection { id = assaySectionID.Transform, ParamEntry = new[] { new assaySectionParamEntry { id = "Factor", Data = 2, TransNum = 1, TransNumSpecified = true } } },
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms { Transform = new[] { new Transform { ClassName = ClassName.Factor } } },
            });

            var storage = new PluginsInputStorage(assay.SerializeToString(), RunDetailsFile(Run("1", new[] { "4" })));

            var factor = Assert.IsType<TransformSettingsFactor>(storage.Assay.GetMTAConfiguration().Transforms.Transform[0].Settings.Item);
            Assert.Equal("4", factor.Value);
        }

        // A run details file not named *.assayRunDetails.xml is refused.
        [Fact]
        public void TheStorageRefusesARunDetailsFileOfAnotherName()
        {
            var path = Path.Combine(_root, "run.xml");
            ModelSerializer.SerializeToFile(Run(null, null), path);

            Assert.Throws<FileNotFoundException>(() => new PluginsInputStorage(PlateQcAssay().SerializeToString(), path));
        }

        // The result saver writes the parts of a result asked for, named after the report: the report's images (bitmap and
        // vector) with the report referring to them by file name, and the calculated matrices; no evaluation result.
        [Fact]
        public void TheResultSaverWritesTheReportWithItsImagesAndTheMatrices()
        {
            var report = new Report { Items = new BaseReportElement[] { new NormeRex.Data.Xml.ReportImage { Id = "heat", SourceBitmap = "heat_Bitmap", SourceVector = "heat_Vector" } } };
            var images = new[] { new NormeRex.Data.Report.ReportImage("heat", new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }) };
            var result = new AnalysisResult("Plate 1", null, report, images, null, null, null);
            var saver = new AnalysisResultSaver(new MatrixTransformAnalysis(), new FileContentSaver(), new Log(), null);

            saver.Save(result, Path.Combine(_root, "run1.report.xml"), SaveOutputOption.Report | SaveOutputOption.CalculatedMatrices);

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_root, "run1.heat.png")));
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(_root, "run1.heat.emf")));
            var image = (NormeRex.Data.Xml.ReportImage)Path.Combine(_root, "run1.report.xml").DeserializeFile<Report>().Items.Single();
            Assert.Equal(new[] { "run1.heat.png", "run1.heat.emf" }, new[] { image.SourceBitmap, image.SourceVector });
            Assert.Equal("Plate 1", File.ReadAllText(Path.Combine(_root, "run1.matrix.txt")));
            Assert.False(File.Exists(Path.Combine(_root, "run1.evaluationresult.xml")));
        }

        /// <summary> The plate QC protocol: one endpoint reading of a 3 x 2 plate, the limits of plate %CV (15, transform
        /// number 1) and of a well's difference from the plate mean (10 %, transform number 2). </summary>
        private static assay PlateQcAssay()
        {
            return new assay
            {
                Layouts = new assayLayouts { Width = 3, Height = 2 },
                Measurements = new[] { new Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new[]
                {
                    new assaySection
                    {
                        id = assaySectionID.THRESHOLD,
                        ParamEntry = new[]
                        {
                            new assaySectionParamEntry { id = "PlatePcv", NameTitle = "Plate %CV", Data = 15, TransNum = 1, TransNumSpecified = true },
                            new assaySectionParamEntry { id = "PercentDifference", NameTitle = "% Difference", Data = 10, TransNum = 2, TransNumSpecified = true },
                        },
                    },
                },
            };
        }

        /// <summary> The run: the plate's layout and readings (100 but 130 in B3), the numbers of the transforms its table
        /// values are for and the values. </summary>
        private static AssayRunDetails Run(string arrayTransNums, string[] tableData)
        {
            return new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    ArrayTransNums = arrayTransNums,
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Layout = new AssayRunDetailsAssayUserDataLayout { UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(PlateLayout) },
                        RawData = new AssayRunDetailsAssayUserDataRawData
                        {
                            Contents = new AssayRunDetailsAssayUserDataRawDataContents { Value = "Plate 1\nReading\n100 100 100\n100 100 130\n" },
                        },
                        TableData = tableData,
                    },
                },
            };
        }

        /// <summary> The run details written as the analysis writes them for the plug-in (a *.assayRunDetails.xml file). </summary>
        private string RunDetailsFile(AssayRunDetails run)
        {
            var path = Path.Combine(_root, Guid.NewGuid().ToString("N") + ".assayRunDetails.xml");
            ModelSerializer.SerializeToFile(run, path);
            return path;
        }

        private static Matrix1D<double> Readings()
        {
            return new Matrix1D<double>(new[] { 100.0, 100, 100, 100, 100, 130 }.Select(v => new Position1D<double>(v)));
        }

        private static string[] Texts(TableRow row)
        {
            return row.Col.Where(c => c.Text != null).Select(c => c.Text[0]).ToArray();
        }
    }
}
