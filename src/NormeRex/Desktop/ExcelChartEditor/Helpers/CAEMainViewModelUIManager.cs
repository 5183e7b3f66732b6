/*
 * Turns report XML text into a workbook preview, shows it in a WorkbookView and aligns its layout
 * with a stored original range. UpdateChartContentAndGetSize writes the text to a temp .xml file,
 * converts it to a temp .xlsx file with the injected converter, and loads that file as the view's
 * active workbook. It then copies column widths and row heights from OriginalWorksheetRange onto
 * the new sheet and sizes its first shape. During that step ValidationSizeRequested is raised so a
 * subscriber can report custom sizes and validation messages. OriginalWorksheetRange and
 * OriginalChartRange must be set before any update.
 */
namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows;

    using NormeRex.Common.Desktop;
    using NormeRex.ReportXmlConversion;

    using SpreadsheetGear;
    using SpreadsheetGear.Shapes;
    using SpreadsheetGear.Windows.Controls;

    public class CAEMainViewModelUIManager : ICAEMainViewModelUIManager
    {
        /// <summary>
        /// Both temp files share this base name, so each call overwrites the previous report.xml
        /// and report.xlsx in the temp directory.
        /// </summary>
        private const string ReportFilename = "report";

        private readonly WorkbookView workbookView;

        private readonly IXmlReportConverter reportConverter;

        /// <summary>
        /// Source of the column widths and row heights copied onto each new preview sheet; it is
        /// used without a null check, so it must be set before an update.
        /// </summary>
        private IRange rangeOriginalWorksheet;

        /// <summary>
        /// Its Width and Height become the chart size when the original size is requested or a
        /// custom size is missing or invalid.
        /// </summary>
        private IRange rangeOriginalChart;

        public CAEMainViewModelUIManager(WorkbookView workbookView, IXmlReportConverter reportConverter)
        {
            if (reportConverter == null)
            {
                throw new ArgumentNullException("reportConverter");
            }

            this.reportConverter = reportConverter;
            this.workbookView = workbookView ?? throw new ArgumentNullException("workbookView");
        }

        private IXmlReportConverter ReportConverter
        {
            get
            {
                return this.reportConverter;
            }
        }

        /// <summary>
        /// Raised once per update from ApplyOriginalChartSize; the args are read back after the
        /// handlers return.
        /// </summary>
        public event EventHandler<CustomizationSizeValidationEventArgs> ValidationSizeRequested;

        public IRange OriginalWorksheetRange
        {
            get
            {
                return this.rangeOriginalWorksheet;
            }

            set
            {
                this.rangeOriginalWorksheet = value;
            }
        }

        public IRange OriginalChartRange
        {
            get
            {
                return this.rangeOriginalChart;
            }

            set
            {
                this.rangeOriginalChart = value;
            }
        }

        public Size UpdateChartContentAndGetSize(string textToUpdate, bool useOriginalSize)
        {
            string textPath = Path.Combine(Path.GetTempPath(), ReportFilename) + ".xml";
            SaveFile(textPath, textToUpdate);

            string pathSaveConvert = Path.Combine(Path.GetTempPath(), ReportFilename) + ".xlsx";
            this.ReportConverter.Convert(textPath, pathSaveConvert, FileSaveFormat.Xlsx, ConverterEngineType.Excel, TargetType.Preview);

            // Replacing the active workbook makes ActiveWorksheet below refer to the converted
            // sheet.
            IWorkbook workbookChart = Factory.GetWorkbook(pathSaveConvert, CultureInfo.CurrentCulture);
            this.workbookView.ActiveWorkbook = workbookChart;

            using (WorkbookLocker.Lock(this.workbookView))
            {
                // The converted sheet must hold at least one shape; the first shape is treated as
                // the chart.
                IShape chart = this.workbookView.ActiveWorksheet.Shapes[0];

                this.UpdateChartPositioningData(this.OriginalWorksheetRange, this.workbookView.ActiveWorksheet, useOriginalSize);

                // The size is read after positioning may have resized the shape, then scaled by
                // 1.4 in both directions, e.g. 200 by 100 gives 280 by 140.
                return new Size(chart.Width * 1.4, chart.Height * 1.4);
            }
        }

        private void UpdateChartPositioningData(IRange oldRangeWorksheet, IWorksheet newWorksheetChart, bool useOriginalSize)
        {
            using (WorkbookLocker.Lock(oldRangeWorksheet.WorkbookSet))
            {
                try
                {
                    // Protection is lifted so sizes can be written; the finally block restores it
                    // even if copying throws.
                    newWorksheetChart.ProtectContents = false;
                    //Propagates column width
                    for (int i = 0; i < oldRangeWorksheet.ColumnCount; ++i)
                    {
                        // Offsets are relative to the original range but absolute on the new
                        // sheet, so a 5-column range sets widths of columns A to E wherever the
                        // range started.
                        if(newWorksheetChart.Cells[0, i].ColumnWidth != oldRangeWorksheet[0, i].ColumnWidth)
                        {
                            newWorksheetChart.Cells[0, i].ColumnWidth = oldRangeWorksheet[0, i].ColumnWidth;
                        }                        
                    }

                    //propagates row height
                    for (int i = 0; i < oldRangeWorksheet.RowCount; ++i)
                    {
                        if(newWorksheetChart.Cells[i, 0].RowHeight != oldRangeWorksheet[i, 0].RowHeight)
                        {
                            newWorksheetChart.Cells[i, 0].RowHeight = oldRangeWorksheet[i, 0].RowHeight;
                        }                                                
                    }

                    this.ApplyOriginalChartSize(newWorksheetChart, useOriginalSize);
                }
                finally
                {
                    newWorksheetChart.ProtectContents = true;
                }
            }
        }

        private void ApplyOriginalChartSize(IWorksheet newWorksheetChart, bool useOriginalSize)
        {
            var args = new CustomizationSizeValidationEventArgs();
            this.RaiseValidationSizeRequested(args);

            // Each dimension is decided on its own: the original size is used when useOriginalSize
            // is true, when no value was supplied, or when a validation message is set. Otherwise
            // the shape keeps its converted size, e.g. ChartWidth "300" with no message leaves the
            // width untouched.
            if (useOriginalSize || (string.IsNullOrEmpty(args.ChartWidth) || !string.IsNullOrEmpty(args.WidthValidationMessage)))
            {
                newWorksheetChart.Shapes[0].Width = this.OriginalChartRange.Width;
            }

            if (useOriginalSize || (string.IsNullOrEmpty(args.ChartHeight) || !string.IsNullOrEmpty(args.HeightValidationMessage)))
            {
                newWorksheetChart.Shapes[0].Height = this.OriginalChartRange.Height;
            }
        }

        /// <summary>
        /// Creates the parent directory if it is missing, then writes the text, replacing any
        /// existing file.
        /// </summary>
        private void SaveFile(string path, string textToSave)
        {
            //// Get the directory for the file
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (directory != null)
            {
                //// If the directory doesn't exist then create it
                if (!Directory.Exists(directory))
                {
                    DirectoryInfo directoryInfo = Directory.CreateDirectory(directory);
                }
            }

            //// Save the text to the file
            File.WriteAllText(path, textToSave);
        }

        protected virtual void RaiseValidationSizeRequested(CustomizationSizeValidationEventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = this.ValidationSizeRequested;

            if (handler == null)
            {
                return;
            }

            handler(this, e);
        }
    }
}
