namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.AnalysisPlugins.MatrixTransform;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using Xunit;
    using static NormeRex.Tests.AnswerFakes;
    using static NormeRex.Tests.MatrixTransformRun;

    /// <summary>
    /// The report converter the programs register (ReportConverter, in the MatrixTransform container and
    /// NormeRexDesktopContainer): a report item's table data turned into the stored report's elements, an empty item's
    /// ids named for the Word template to remove.
    /// </summary>
    public class ReportConverterTests : IDisposable
    {
        private static readonly XNamespace Ns = "http://www.normerex.com/ReportSchema";
        private static readonly XNamespace WordNs = "http://www.normerex.com/ReportWordRender";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "ReportConverterTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> errors = new List<string>();

        public ReportConverterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // A transform contents section and a notes item with no notes, run through the plug-in: the section's header
        // stands in the stored report; the empty notes item has no element there, its title's and its own ids are named
        // in WordTemplateRemoveReferences (as is the untitled coefficients table's title).
        [Fact]
        public void TheCalculatedReportHoldsTheSectionsHeaderAndNamesTheEmptyItem()
        {
            var contents = new TransformContentReport
            {
                Id = "TC1",
                Title = "Standard curve",
                Content = new[] { new TransformContentReportContent { ItemId = "Coefficients", Include = true } },
            };
            var assay = StandardCurveAssay(
                new[] { new TransformContentItem { Id = "Coefficients", Name = "CoefficientsTable", Type = TransformContentItemType.Table } },
                new ReportItemBase[] { contents, new NotesReport { Id = "N1" } });

            var reportPath = Path.Combine(folder, "run1.report.xml");
            Assert.True(RunPlugIn(folder, errors, assay, StandardCurveRunDetails(folder), reportPath));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
            var report = XDocument.Load(reportPath);

            Assert.Equal("Standard curve", report.Descendants(Ns + "Text").Single(e => (string)e.Attribute("Id") == "TC1Title").Value);
            Assert.DoesNotContain(report.Descendants(), e => ((string)e.Attribute("Id"))?.StartsWith("N1") == true);
            var removed = ((string)report.Root.Attribute(WordNs + "WordTemplateRemoveReferences")).Split(',');
            Assert.Contains("N1Title", removed);
            Assert.Contains("N1", removed);
        }

        // The converter the MatrixTransform container registers: a drawn image becomes a report image naming the keys
        // its files are saved under; a transform content header (as the Word template's ids window generates it) only
        // names its id.
        [Fact]
        public void TheRegisteredConverterGivesAnImageItsKeysAndNamesAHeader()
        {
            IReportConverter converter;
            using (var container = new AnalysisDependencyContainer(Fake<IAnalysisDependencies>(), null, null))
                converter = container.Resolve<IReportConverter>();
            var image = new NormeRex.Data.Report.ReportImage("Layout1", new byte[] { 1 }, new byte[] { 2 });

            var report = converter.Convert(new ITableData[]
            {
                new ImageData { Id = "Layout1", Title = "Layout", Image = image },
                new HeaderData { Id = "TC1Coefficients" },
            });

            var reportImage = Assert.Single(report.Items.OfType<NormeRex.Data.Xml.ReportImage>());
            Assert.Equal(("Layout1", image.BitmapKey, image.VectorKey), (reportImage.Id, reportImage.SourceBitmap, reportImage.SourceVector));
            Assert.Equal("Layout", Assert.Single(report.Items.OfType<ReportText>()).Text[0]);
            Assert.Equal(2, report.Items.Length);
            Assert.Equal("TC1Coefficients", report.WordTemplateRemoveReferences);
        }

        // A chart whose generator found no stored customization still gets its chart and both axes.
        [Fact]
        public void TheRegisteredConverterDrawsAChartThatHasNoCustomization()
        {
            IReportConverter converter;
            using (var container = new AnalysisDependencyContainer(Fake<IAnalysisDependencies>(), null, null))
                converter = container.Resolve<IReportConverter>();
            var chart = new ChartData { Id = "Chart1", ChartSeries = new List<ReportChartSeries> { new ReportChartSeries() }, ChartCustomization = null };

            var report = converter.Convert(new ITableData[] { chart });

            var reportChart = Assert.Single(report.Items.OfType<ReportChart>());
            Assert.Equal(2, reportChart.Axis.Length);
            Assert.Equal((ReportChartAxisID.x, ReportChartAxisID.y), (reportChart.Axis[0].Id, reportChart.Axis[1].Id));
        }
    }
}
