/*
 * Displays one analysis report in two forms: a spreadsheet view loaded from a workbook file and a
 * page view loaded from a PDF file, with UpdateView choosing which one is visible. Setting
 * SheetReportFilePath or PageReportFilePath loads that file into its viewer at once and shows an
 * error notification if loading fails. Printing goes through a print helper that is given a
 * factory for a printable document and a check that asks the analysis view model to confirm the
 * export. Disposal or finalization releases both viewers and deletes both report files from disk.
 * A sheet reload can keep the previous tab and scroll position when
 * RestoreReportPositionAfterCreate is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ImportWizard;
using NormeRex.Common.Desktop;
using SpreadsheetGear.Windows.Controls;
using NormeRex.Desktop.Analysis.Helpers;
using Patagames.Pdf.Net;
using SpreadsheetGear;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Signatures;

namespace NormeRex.Desktop.Analysis.Views
{
    public partial class ReportViewControl : UserControl, IDisposable
    {
        private readonly INotificationService PopupNotificationService;
        private readonly ILog Log;
        /// <summary>
        /// Guards the cleanup in Dispose(bool) so viewer release and file deletion run at most
        /// once, whether Dispose or the finalizer gets there first.
        /// </summary>
        bool _isDisposed = false;
        private bool IsFormControlShowSheetView = true;
        private readonly DocumentPrintHelper pdfPrintHelper;
        public bool IsPdfViewLoaded { get; set; }
        public bool IsSheetViewLoaded { get; set; }

        /// <summary>
        /// Only a load that gets as far as creating the workbook clears this flag, so it applies to
        /// one reload; if the file is missing, the flag stays set for the next attempt.
        /// </summary>
        internal bool RestoreReportPositionAfterCreate { get; set; } = false;

        public ReportViewControl(IDependencyContainer container)
        {
            IsFormControlShowSheetView = true;
            PopupNotificationService = container.Resolve<INotificationService>();
            Log = container.Resolve<ILog>();

            InitializeComponent();
            pdfViewer.InitializeComponent();

            // The view model is resolved each time the helper calls this check, not when the
            // control is built.
            async Task<bool> IsExportAllowed()
            {
                var analysisViewModel = container.Resolve<AnalysisViewModel>();
                return await analysisViewModel.ConfirmCalculateAsync(AuthoredOperation.Export);
            }

            // The lambda builds a new PrintableDocument on every call, so it picks up the
            // Description and PDF document current at print time.
            pdfPrintHelper = new DocumentPrintHelper(container, () => { return new PrintableDocument(Description, pdfViewer.Document); }, IsExportAllowed);
        }



        private string _sheetReportFilePath;
        /// <summary>
        /// Gets or Sets the path of the Spreadsheet (Excel) report file.
        /// </summary>
        public string SheetReportFilePath
        {
            get { return _sheetReportFilePath; }
            set
            {
                // The path is stored before loading because TryInitSheetReport reads it through
                // the property, and it stays stored even on failure, so DeleteTmpFiles can still
                // remove the file.
                _sheetReportFilePath = value;
                if (!TryInitSheetReport())
                {
                    // initializing of the report view failed
                    IDisposable disposable = PopupNotificationService.Show("Unable to display the report in a spreadsheet view.", "Report Initialization", NotificationType.Error, null);
                }
            }
        }

        private string _pageReportFilePath;
        /// <summary>
        /// Gets or Sets the path of the PDF report file.
        /// </summary>
        public string PageReportFilePath
        {
            get { return _pageReportFilePath; }
            set
            {
                // As with the sheet path, the value is kept even if loading fails.
                _pageReportFilePath = value;
                if (!TryInitPageReport())
                {
                    // initializing of the report view failed
                    IDisposable disposable = PopupNotificationService.Show("Unable to display the report in a page view.", "Report Initialization", NotificationType.Error, null);
                }
            }
        }

        private string _description = null;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }


        public event Action CutCopyCanExecuteChanged;

        private void FireCutCopyCanExecuteChanged()
        {
            CutCopyCanExecuteChanged?.Invoke();
        }

        ~ReportViewControl()
        {
            Dispose(false);
        }

        // View initialization

        public void UpdateView(bool showSheetView)
        {
            IsFormControlShowSheetView = showSheetView;
            sheetViewContainer.Visibility = showSheetView ? Visibility.Visible : Visibility.Collapsed;
            pdfViewContainer.Visibility = !showSheetView ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool TryInitPageReport()
        {
            try
            {
                // A missing file is logged and reported as failure without touching the viewer, so
                // the previously shown document remains.
                if (!File.Exists(PageReportFilePath))
                {
                    Log.Error($"Pdf report is not available at \"{PageReportFilePath}\".");
                    return false;
                }
                // The print helper's paginator is reset before a new document is loaded into the
                // viewer.
                pdfPrintHelper.ResetPaginator();
                pdfViewer.LoadDocument(PageReportFilePath);
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Report initialization failed.", e);
                return false;
            }
        }

        private bool TryInitSheetReport()
        {
            try
            {
                using (WorkbookLocker.Lock(workbookView))
                {
                    if (!File.Exists(SheetReportFilePath))
                    {
                        Log.Error($"Sheet report is not available at \"{SheetReportFilePath}\".");
                        return false;
                    }
                    IWorkbook workbook = SpreadsheetGear.Factory.GetWorkbook(SheetReportFilePath, CultureInfo.CurrentCulture);
                    // The position must be read before ActiveWorkbook is replaced, because
                    // afterwards the old workbook's tab and scroll state are gone. For example, if
                    // tab 2 is scrolled to column 3 and row 40, the new workbook also opens on tab
                    // 2 at column 3, row 40.
                    WorksheetPosition reportPosition = null;
                    if (RestoreReportPositionAfterCreate)
                    {
                        reportPosition = GetReportPositionInfo();
                    }
                    workbookView.ActiveWorkbook = workbook;
                    if (RestoreReportPositionAfterCreate)
                    {
                        RestoreReportPositionInfo(reportPosition);
                    }
                    RestoreReportPositionAfterCreate = false;
                    SpreadSheetGearHelper.ConfigureWorkbook(workbookView);
                    // Only the active sheet is set up here; other sheets get the same setup when
                    // their tab becomes active, through WorkBook_OnActiveTabChanged.
                    InitWorksheet(workbookView.ActiveWorksheet);
                    // Charts are released on every sheet, not only on the active one.
                    foreach (ISheet sheet in workbook.Sheets)
                    {
                        SpreadSheetGearHelper.ReleaseCharts(sheet);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error("Report initialization failed.", e);
                return false;
            }
        }

        private void InitWorksheet(IWorksheet worksheet)
        {
            // Hides grid lines and headings so the sheet reads as a report rather than an editable
            // grid.
            worksheet.WindowInfo.DisplayGridlines = false;
            worksheet.WindowInfo.DisplayHeadings = false;
            SpreadSheetGearHelper.InitWorksheet(worksheet);
        }


        // Dispose pattern

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The finalizer passes false and Dispose passes true, and both run the same cleanup. The
        /// only difference is that an explicit Dispose also stops the finalizer from running.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                // Disposal of workbookView is queued on its dispatcher and runs later on the UI
                // thread, even when this method is called from the finalizer thread.
                workbookView?.Dispatcher.BeginInvoke(() => workbookView.Dispose());
                pdfViewer?.Document?.Dispose();
                DeleteTmpFiles();
            }

            if (isDisposing)
                GC.SuppressFinalize(this);
            _isDisposed = true;
        }

        private void DeleteTmpFiles()
        {
            try
            {

                // The PDF document is closed first so that its file can be deleted.
                pdfViewer.CloseDocument(); // disposes the document
                // One try block covers both deletions, so a failure on the sheet file skips the
                // PDF file and is logged only as a warning.
                if (File.Exists(SheetReportFilePath))
                {
                    File.Delete(SheetReportFilePath);
                }
                if (File.Exists(PageReportFilePath))
                {
                    File.Delete(PageReportFilePath);
                }
            }
            catch (Exception e)
            {
                Log.Warn("Exception occurred during temporary report file deletion.", e);
            }
        }

        public void PrintPdf()
        {
            pdfPrintHelper.PrintPdf(true, false);
        }

        public void PrintPdfCustom()
        {
            // Differs from PrintPdf only in the second argument passed to the helper.
            pdfPrintHelper.PrintPdf(true, true);
        }

        public void PrintPreviewPdf()
        {
            // The enclosing window is passed to the helper; Window.GetWindow returns null if the
            // control is not hosted in a window.
            Window window = Window.GetWindow(this);
            pdfPrintHelper.PrintPreviewPdf(window);
        }

        // Events

        private void WorkBook_OnActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            // Repeats the grid line and heading setup for each sheet the user switches to.
            InitWorksheet(e.Sheet.Workbook.ActiveWorksheet);
        }

        private void WorkBook_OnRangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
        {
            // Selection changes raise CutCopyCanExecuteChanged so that listeners can re-query
            // whether cut or copy is available.
            FireCutCopyCanExecuteChanged();
        }

        private void WorkBook_OnShapeSelectionChanged(object sender, ShapeSelectionChangedEventArgs e)
        {
            FireCutCopyCanExecuteChanged();
        }

        private void OnWorkbookShowError(object sender, ShowErrorEventArgs e)
        {
            // Marking the error as handled suppresses the workbook view's own error display.
            e.Handled = true;
        }

        public void SetPdfViewerLoadingStage(bool isLoading)
        {
            pdfViewLoadingPanel.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed;
            pdfScrollViewer.Visibility = isLoading ? Visibility.Collapsed : Visibility.Visible;
            // The loaded flag is the inverse of the loading state, so it reads false while the
            // loading panel is shown.
            IsPdfViewLoaded = !isLoading;
        }
        public void SetSpreadSheetViewLoadingStage(bool isLoading)
        {
            sheetViewLoadingPanel.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed;
            workbookView.Visibility = isLoading ? Visibility.Collapsed : Visibility.Visible;
            IsSheetViewLoaded = !isLoading;
        }

        #region Spreadsheet positioning

        #region private class WorksheetPosition

        /// <summary>
        /// An immutable snapshot of the active tab and the first visible column and row, carried
        /// across a workbook replacement.
        /// </summary>
        private class WorksheetPosition
        {
            public WorksheetPosition(int tabIndex, int columnIndex, int rowIndex)
            {
                TabIndex = tabIndex;
                ColumnIndex = columnIndex;
                RowIndex = rowIndex;
            }

            public int TabIndex { get; }
            public int ColumnIndex { get; }
            public int RowIndex { get; }
        }

        #endregion

        private WorksheetPosition GetReportPositionInfo()
        {
            using (var _ = WorkbookLocker.Lock(workbookView))
            {
                return new WorksheetPosition(workbookView.ActiveTabIndex,
                    workbookView.ActiveWorksheet.WindowInfo.ScrollColumn,
                    workbookView.ActiveWorksheet.WindowInfo.ScrollRow
                );
            }
        }

        private void RestoreReportPositionInfo(WorksheetPosition reportPositionInfo)
        {
            using (var _ = WorkbookLocker.Lock(workbookView))
            {
                // The tab index is restored first because ActiveWorksheet then refers to the
                // restored tab, which is where the scroll values must go.
                workbookView.ActiveTabIndex = reportPositionInfo.TabIndex;
                workbookView.ActiveWorksheet.WindowInfo.ScrollColumn = reportPositionInfo.ColumnIndex;
                workbookView.ActiveWorksheet.WindowInfo.ScrollRow = reportPositionInfo.RowIndex;
            }
        }

        #endregion
    }
}
