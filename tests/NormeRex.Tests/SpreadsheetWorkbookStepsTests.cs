using System;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.Common.Desktop;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using SpreadsheetGear;
using Xunit;

namespace NormeRex.Tests
{
    /// <summary>
    /// The Excel import steps and the workbook helper beneath the SpreadsheetGear view:
    /// the logic that runs without WPF.
    /// </summary>
    public class SpreadsheetWorkbookStepsTests
    {
        [Fact]
        public void SelectedCellsOfAWorkbookAreReadAsTheStepReadsThem()
        {
            var folder = Path.Combine(Path.GetTempPath(), "sgear-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var path = Path.Combine(folder, "plate.xlsx");
                var made = SpreadsheetGear.Factory.GetWorkbook();
                var cells = made.Worksheets[0].Cells;
                cells["A1"].Value = "Operator:";
                cells["B1"].Value = "Ann";
                cells[1, 0].Value = 0.125;
                cells[1, 1].Value = 0.5;
                made.SaveAs(path, FileFormat.OpenXMLWorkbook);

                // As the workbook step loads the file into its view: the first sheet is shown protected, one page wide
                var book = SpreadsheetGear.Factory.GetWorkbook(path, CultureInfo.InvariantCulture);
                SpreadSheetGearHelper.InitWorksheet(book.Sheets[0]);
                Assert.True(book.Worksheets[0].ProtectContents);
                Assert.Equal(1, book.Worksheets[0].PageSetup.FitToPagesWide);

                // The user's selection becomes the stored reference, read by the import's reader
                book.Worksheets[0].Cells["A2:B2"].Select();
                var reference = ImportCellsHelper.RemoveFileName(book.WindowInfo.RangeSelection.ToString());
                Assert.Equal("Sheet1!$A$2:$B$2", reference);
                using (var reader = new ExcelReader(path))
                {
                    Assert.Equal(new[] { "0.125", "0.5" }, reader.ReadCellsData(reference).ToArray());
                    Assert.Equal("Operator", StringHelpers.TrimMetaDataItemName(reader.ReadCellsData("Sheet1!$A$1").Single()));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MatrixRowsReferencesComeBackInTheRowsLayout()
        {
            var measurements = new SupportedMeasurements(new[] { new Matrix { Id = "Raw1", Name = "Absorbance", Type = MatrixType.Endpoint } }, 4, 2);
            var matrix = new CellsMatrixViewModel(measurements, measurements.GetAllMatrices()[0], "#FF0000");
            Assert.IsType<GridMatrixReferences>(matrix.Export());

            matrix.Import(new RowsMatrixReferences
            {
                Rows = new[]
                {
                    new RowCellsReference { Index = 0, Reference = "Sheet1!$A$1:$D$1" },
                    new RowCellsReference { Index = 1, Reference = "Sheet1!$A$2:$D$2" }
                },
                NameReference = "Sheet1!$F$1"
            });

            var exported = Assert.IsType<RowsMatrixReferences>(matrix.Export());
            Assert.Equal(MatrixContentType.Rows, matrix.Arrangements.ElementAt(matrix.SelectedArrangementIndex));
            Assert.Equal(new[] { "Sheet1!$A$1:$D$1", "Sheet1!$A$2:$D$2" }, exported.Rows.Select(r => r.Reference));
            Assert.Equal("Sheet1!$F$1", exported.NameReference);
        }

        [Fact]
        public void EditedProtocolOverviewBecomesParagraphsAndIsShownDecoded()
        {
            var nl = Environment.NewLine;
            var sections = OverviewSectionFormatter.Format("Dilute the samples." + nl + nl + "Read at 450 &amp; 620 nm.");

            Assert.Equal(new[] { "Dilute the samples.", "Read at 450 &amp; 620 nm." }, sections.Select(p => p.Text.Single()));
            Assert.Equal("Dilute the samples." + nl + nl + "Read at 450 & 620 nm.",
                OverviewSectionFormatter.FormatToViewOverview(sections.Select(p => p.Text.Single()).ToArray()).TrimEnd());
        }

        [Fact]
        public void ChartSeriesAllBeyondTheAxisLimitsAreCleared()
        {
            var chart = new ReportChart
            {
                Axis = new[]
                {
                    new ReportChartAxis(),
                    new ReportChartAxis { Max = 10, MaxSpecified = true, CustomizationMax = 100, CustomizationMaxSpecified = true }
                },
                Data = new[]
                {
                    new ReportChartSeries { Point = new[] { new ReportChartSeriesPoint { X = "1", Y = 50 }, new ReportChartSeriesPoint { X = "2", Y = 60 } } },
                    new ReportChartSeries { Point = new[] { new ReportChartSeriesPoint { X = "1", Y = 150 }, new ReportChartSeriesPoint { X = "2", Y = 160 } } },
                    new ReportChartSeries { Point = new[] { new ReportChartSeriesPoint { X = "1", Y = 50 }, new ReportChartSeriesPoint { X = "2", Y = 160 } } }
                }
            };

            chart.PrepareChartForSpreadSheetGearControl();

            // The customised maximum (100) rules over the plain one (10); only a series wholly above it is emptied
            Assert.Equal(new[] { 2, 0, 2 }, chart.Data.Select(s => s.Point.Length));
        }
    }
}
