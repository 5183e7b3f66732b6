using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;
using Aspose.Cells;
using ClosedXML.Excel;
using XmlToExcel;
using XmlToExcel.ObjectModel;
using Xunit;

namespace NormeRex.Tests
{
    // The report XML to workbook conversion. XmlToExcelManager.Convert validates the file against two
    // embedded schemas and the exporter reads its texts from an encoded resource, none of which is in the repository; so
    // these tests run the element renderers the loader and the exporter call for each report element (through their
    // InstanceRegistry), on a worksheet of the workbook stand-in, and read the saved .xlsx back.
    public class XmlToExcelTests : IDisposable
    {
        private const string Exr = "xmlns:exr=\"http://www.normerex.com/ReportExcelRender\"";
        private static readonly Assembly Library = typeof(XmlToExcelManager).Assembly;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "XmlToExcelTests_" + Guid.NewGuid().ToString("N"));

        public XmlToExcelTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static object Renderer(string getter)
        {
            return Library.GetType("Charting.InstanceRegistry").GetMethod(getter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        private static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static ElementInfo Parse(object renderer, string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return (ElementInfo)Call(renderer, "CreateElementInfo", document.DocumentElement);
        }

        private static void Render(object renderer, Worksheet worksheet, ElementInfo element)
        {
            object layout = Activator.CreateInstance(Library.GetType("Charting.SheetLayoutState"), true);
            Call(renderer, "RenderElement", worksheet, layout, element);
        }

        [Fact]
        public void GroupTableOfResultsIsWrittenToTheWorkbookWithNumbersAsNumbers()
        {
            object writer = Renderer("GetWorkbookPartProvider");
            ElementInfo table = Parse(writer,
                "<GroupTable Id=\"Results\" " + Exr + "><Header><Col>Sample</Col><Col exr:ColumnWidth=\"20\">Potency</Col></Header>" +
                "<Row><Col>S1</Col><Col>1.25</Col></Row><Row><Col>S2</Col><Col>n/a</Col></Row></GroupTable>");
            string path = Path.Combine(folder, "report.xlsx");
            using (var workbook = new Workbook())
            {
                Render(writer, workbook.Worksheets[0], table);
                workbook.Save(path);
            }

            using (var saved = new XLWorkbook(path))
            {
                IXLWorksheet sheet = saved.Worksheet(1);
                Assert.Equal("Sample", sheet.Cell("A1").GetString());
                Assert.True(sheet.Cell("B1").Style.Font.Bold);
                Assert.Equal(20, sheet.Column(2).Width, 1);
                Assert.Equal("S1", sheet.Cell("A2").GetString());
                Assert.Equal(1.25, sheet.Cell("B2").GetDouble());
                Assert.Equal("n/a", sheet.Cell("B3").GetString());
                Assert.False(sheet.Cell("B3").DataType == XLDataType.Number);
            }
        }

        // Replicates of a table in horizontal orientation (separator lines under each row) stand one under the other;
        // the sample's cell spans them and the next sample starts below.
        [Fact]
        public void ReplicatesOfAHorizontalTableStandUnderEachOther()
        {
            object writer = Renderer("GetWorkbookPartProvider");
            ElementInfo table = Parse(writer,
                "<GroupTable Id=\"Replicates\" RepOrientation=\"Horizontal\"><Header><Col>Sample</Col><Col>OD</Col></Header>" +
                "<Row><Col>S1</Col><Col><Rep>0.5</Rep><Rep>0.7</Rep></Col></Row><Row><Col>S2</Col><Col><Rep>0.9</Rep></Col></Row></GroupTable>");
            using (var workbook = new Workbook())
            {
                Worksheet worksheet = workbook.Worksheets[0];
                Render(writer, worksheet, table);
                Assert.Equal(0.5, worksheet.Cells["B2"].DoubleValue);
                Assert.Equal(0.7, worksheet.Cells["B3"].DoubleValue);
                Assert.True(worksheet.Cells["A2"].IsMerged);
                Assert.Equal("S2", worksheet.Cells["A4"].StringValue);
                Assert.Equal(0.9, worksheet.Cells["B4"].DoubleValue);
            }
        }

        [Fact]
        public void TextElementIsWrittenAsItsPlainText()
        {
            object converter = Renderer("GetStylesPartProvider");
            var text = (TextInfo)Parse(converter, "<Text Id=\"Note\">Dose &amp; response &lt; 5</Text>");
            Assert.Equal("Dose & response < 5", text.Text);
        }

        [Fact]
        public void ChartSeriesIsPlottedFromItsHiddenColumnsXBesideY()
        {
            object reader = Renderer("GetSheetPartProvider");
            ElementInfo chart = Parse(reader,
                "<Chart Id=\"Curve\" Type=\"ScatterXY\" Title=\"Standards\" " + Exr + " exr:Width=\"8\" exr:Height=\"15\">" +
                "<Axis Id=\"X\" Type=\"Lin\" Title=\"Dose\"/><Axis Id=\"Y\" Type=\"Lin\" Title=\"Response\"/>" +
                "<Data><Series Name=\"Standard\" Type=\"StandardMarkerChartType\"><Point X=\"1\" Y=\"10\"/><Point X=\"2\" Y=\"20\"/><Point X=\"4\" Y=\"40\"/></Series></Data></Chart>");
            string path = Path.Combine(folder, "chart.xlsx");
            using (var workbook = new Workbook())
            {
                Worksheet worksheet = workbook.Worksheets[0];
                Render(reader, worksheet, chart);
                Assert.Equal(1, worksheet.Charts.Count);
                Aspose.Cells.Charts.Series series = worksheet.Charts[0].NSeries[0];
                Assert.Equal("Standard", series.Name);
                Assert.Equal("B2:B4", series.XValues);
                Assert.Equal("C2:C4", series.Values);
                workbook.Save(path);
            }

            using (var saved = new XLWorkbook(path))
            {
                IXLWorksheet sheet = saved.Worksheet(1);
                Assert.Equal("Dose", sheet.Cell("B1").GetString());
                Assert.Equal(new[] { 1.0, 2.0, 4.0 }, new[] { sheet.Cell("B2").GetDouble(), sheet.Cell("B3").GetDouble(), sheet.Cell("B4").GetDouble() });
                Assert.Equal(new[] { 10.0, 20.0, 40.0 }, new[] { sheet.Cell("C2").GetDouble(), sheet.Cell("C3").GetDouble(), sheet.Cell("C4").GetDouble() });
            }
        }

        // Report numbers are written with a dot whatever the culture of the machine converting them.
        [Fact]
        public void ChartNumbersAreReadWithADotInACommaDecimalCulture()
        {
            object reader = Renderer("GetSheetPartProvider");
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var chart = (ScatterXYChartInfo)Parse(reader,
                    "<Chart Id=\"Curve\" Type=\"ScatterXY\" WatermarkTransparency=\"0.5\"><Axis Id=\"X\" Type=\"Lin\" Title=\"Dose\"/><Axis Id=\"Y\" Type=\"Lin\" Title=\"Response\"/>" +
                    "<Data><Series Name=\"Standard\" Type=\"StandardMarkerChartType\"><Point X=\"1\" Y=\"10\"/><Appearance LineWidth=\"1.5\"/></Series></Data></Chart>");
                Assert.Equal(0.5, chart.WatermarkTransparency);
                Assert.Equal(1.5, chart.ChartSeries[0].Appearance.LineWidth);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LogAxisFromZeroIsRefused()
        {
            object reader = Renderer("GetSheetPartProvider");
            Assert.Throws<XmlToExcelElementTypeConversionException>(() => Parse(reader,
                "<Chart Id=\"Curve\" Type=\"ScatterXY\"><Axis Id=\"X\" Type=\"Log\" Min=\"0\" Title=\"Dose\"/></Chart>"));
        }

        [Fact]
        public void MergedHeaderWithVerticalRepsIsRefused()
        {
            object writer = Renderer("GetWorkbookPartProvider");
            Assert.Throws<NotSupportedException>(() => Parse(writer,
                "<GroupTable Id=\"Results\" RepOrientation=\"Vertical\" " + Exr + "><Header><Col exr:MergeColumns=\"2\">Sample</Col></Header></GroupTable>"));
        }

        // The chart axis scaling: a data range is widened to about ten ticks of 2, 5 or 10 times a power of ten.
        [Fact]
        public void ChartAxisRangeIsWidenedToNiceTickBoundaries()
        {
            Type rangeType = Library.GetType("Charting.SegmentRange");
            MethodInfo expand = Library.GetType("Charting.AxisScaling").GetMethod("ExpandToTickBoundaries");
            object range = expand.Invoke(null, new[] { Activator.CreateInstance(rangeType, 3.0, 97.0) });
            Assert.Equal(0.0, (double)rangeType.GetProperty("Min").GetValue(range));
            Assert.Equal(100.0, (double)rangeType.GetProperty("Max").GetValue(range));

            range = expand.Invoke(null, new[] { Activator.CreateInstance(rangeType, 0.013, 0.0475) });
            Assert.Equal(0.01, (double)rangeType.GetProperty("Min").GetValue(range), 10);
            Assert.Equal(0.05, (double)rangeType.GetProperty("Max").GetValue(range), 10);
        }

        [Fact]
        public void ConvertingAMissingReportFileThrows()
        {
            Assert.Throws<FileNotFoundException>(() =>
                XmlToExcelManager.Convert(Path.Combine(folder, "none.xml"), Path.Combine(folder, "none.xlsx"), FileSaveFormat.Xlsx));
        }
    }
}
