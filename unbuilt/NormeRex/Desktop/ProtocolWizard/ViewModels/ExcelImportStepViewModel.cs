/*
 * Shows the spreadsheet produced from the selected raw file in a SpreadsheetGear view, so the user
 * can pick the cells to import and move on through the protocol wizard. The constructor wires the
 * view's tab, error and selection events and then loads the workbook. Each selection change
 * records the range text and cell count, and Next copies them into the shared wizard context. A
 * load failure turns into a user-facing message and disables Next. Back clears the context's
 * imported data and, for fallback imports, deletes the temporary sheet file made during loading.
 */
using System;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data.Persistence.ImportCells;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Dialogs.Helpers;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.ReportXmlConversion.Helpers;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Controls;
using System.Linq;
using System.IO;
using System.Globalization;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class ExcelImportStepViewModel : ProtocolWizardStepViewModelBase, IWorkbookViewStep
    {
        /// <summary>
        /// Zoom step in percent, used as 10 below 100% and doubled to 20 above it.
        /// </summary>
        const int ZoomFactor = 10;

        private int _selectedCellsCount;
        /// <summary>
        /// Created once per step and exposed so the view can host it; every structural change goes
        /// through a WorkbookLocker.
        /// </summary>
        private readonly WorkbookView _workbook;
        private readonly bool _isInMultipleFilesMode;
        private string _selectedCells;
        private bool _isConfigureMetaImport;
        private bool _isInvalidWorkbook;
        private string _invalidWorkbookErrorMessage;

        public ExcelImportStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            NextCommand = new RelayCommand(NextCommandExecute);

            // Read once at construction; later changes to the selection do not update this flag.
            _isInMultipleFilesMode = _context.RawFilesSelection.IsMultipleFileSelection;
            _workbook = new WorkbookView()
            {
                Name = "WorkBook"
            };

            // Handlers are attached before InitWorkbook so that setting the first sheet during
            // loading already raises them.
            Workbook.ActiveTabChanged += new ActiveTabChangedEventHandler(WorkbookActiveTabChanged);
            Workbook.ShowError += new ShowErrorEventHandler(WorkbookShowError);
            Workbook.RangeSelectionChanged += new RangeSelectionChangedEventHandler(WorkbookRangeSelectionChanged);

            InitWorkbook();
        }

        public WorkbookView Workbook
        {
            get { return _workbook; }
        }

        public bool IsInMultipleFilesMode
        {
            get { return _isInMultipleFilesMode; }
        }

        public string SelectedCells
        {
            get { return _selectedCells; }
            set
            {
                if (string.Equals(_selectedCells, value))
                    return;

                _selectedCells = value;
                RaisePropertyChanged(() => SelectedCells);
            }
        }

        public bool IsConfigureMetaImport
        {
            get { return _isConfigureMetaImport; }
            set
            {
                if (_isConfigureMetaImport == value)
                    return;

                _isConfigureMetaImport = value;
                RaisePropertyChanged(() => IsConfigureMetaImport);
            }
        }

        public bool IsInvalidWorkbook
        {
            get { return _isInvalidWorkbook; }
            private set
            {
                if (_isInvalidWorkbook == value)
                    return;

                _isInvalidWorkbook = value;
                RaisePropertyChanged(() => IsInvalidWorkbook);
            }
        }

        public string InvalidWorkbookErrorMessage
        {
            get { return _invalidWorkbookErrorMessage; }
            private set
            {
                if (string.Equals(_invalidWorkbookErrorMessage, value)) 
                    return;

                _invalidWorkbookErrorMessage = value;
                RaisePropertyChanged(() => InvalidWorkbookErrorMessage);
            }
        }

        /// <summary>
        /// Loads the report file into the view under a workbook lock, released in finally even when
        /// loading fails. For fallback imports the raw file is first converted to a sheet report,
        /// and that new path replaces reportPath.
        /// </summary>
        private void InitWorkbook()
        {
            WorkbookLocker locker = null;
            try
            {
                locker = WorkbookLocker.Lock(Workbook);
                var reportPath = _context.RawFilesSelection.GetFirstOrSingle();
                if (_context.IsFallbackImport)
                {
                    ParseCellsConverter.Convert(reportPath, _context.ParseSettings, out reportPath, false);
                    // Stored so BackCommandExecute can delete the converted file later.
                    _context.RawFilesSelection.TemporarySheetReportFilePath = reportPath;
                }
                // A missing file is only logged: the view stays empty and Next stays enabled,
                // unlike the exception path.
                if (!File.Exists(reportPath))
                {
                    Logger.Write.ErrorFormat("Sheet report is not available at \"{0}\".", reportPath);
                    return;
                }
                IWorkbook workbook = Factory.GetWorkbook(reportPath, CultureInfo.CurrentCulture);
                Workbook.ActiveWorkbook = workbook;

                SpreadSheetGearHelper.ConfigureWorkbook(Workbook);
                // The first sheet is always shown first, whatever sheet the file saved as active.
                Workbook.ActiveSheet = Workbook.ActiveWorkbook.Sheets[0];
                SpreadSheetGearHelper.InitWorksheet(Workbook.ActiveWorksheet);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                if (locker != null)
                    locker.Dispose();
            }
        }

        /// <summary>
        /// Picks the message the view shows for a failed load. It gives the Excel 95 text only when
        /// the exception has an inner exception and its message mentions "Excel 95", and the
        /// generic text with the original message otherwise. Either way the step is marked invalid
        /// and Next is hidden, so the user can only go back.
        /// </summary>
        private void HandleException(Exception ex)
        {
            Logger.Write.Error("Report initialization failed.", ex);
            if (ex.InnerException != null && ex.Message.Contains("Excel 95"))
            {
                InvalidWorkbookErrorMessage =
                    "Excel 95 workbooks are not supported. Please open the workbook in Excel and save as an Excel 97 or later workbook and try again.";
            }
            else
            {
                InvalidWorkbookErrorMessage= string.Format("The workbook file could not be loaded due to the following error: \"{0}\".\n" , ex.Message)
                    + "Please ensure that the file is not corrupted and contact support for further assistance.";
            }
            IsInvalidWorkbook = true;
            IsNextButtonAvailable = false;
        }

        private void WorkbookActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
        {
            SpreadSheetGearHelper.InitWorksheet(e.Sheet);
        }

        /// <summary>
        /// Keeps the range text for NextCommandExecute and the count for the context, both taken
        /// from the latest selection.
        /// </summary>
        private void WorkbookRangeSelectionChanged(
            object sender,
            RangeSelectionChangedEventArgs e)
        {
            SelectedCells = (e.RangeSelection).ToString();
            _selectedCellsCount = (int)e.RangeSelection.CellCount;
        }

        private void WorkbookShowError(object sender, ShowErrorEventArgs e)
        {
            // Marking the event handled keeps the control from showing its own error display.
            e.Handled = true;
        }

        protected override void BackCommandExecute()
        {
            // Runs the base back navigation before clearing data, so the context is reset after
            // the step has been left.
            base.BackCommandExecute();
            _context.ClearImportedData();

            if (_context.IsFallbackImport == false)
            {
                return;
            }

            // Only the converted file from a fallback import is deleted; the user's raw file is
            // never touched here.
            if (File.Exists(_context.RawFilesSelection.TemporarySheetReportFilePath))
            {
                try
                {
                    File.Delete(_context.RawFilesSelection.TemporarySheetReportFilePath);
                }
                catch (Exception ex)
                {
                    Logger.Write.Error(string.Format("Failed to delete temporary file at {0}", _context.RawFilesSelection.TemporarySheetReportFilePath), ex);
                }
                finally
                {
                    // The path is reset even if deletion fails, so a later Back does not retry the
                    // same file.
                    _context.RawFilesSelection.TemporarySheetReportFilePath = "";
                }
            }
        }

        /// <summary>
        /// Publishes the selection to the context, resets the measurements to a single "Raw"
        /// matrix, then goes to the metadata step when IsConfigureMetaImport is set, or else to one
        /// of the two protocol browser steps depending on IsDimensionsSet.
        /// </summary>
        private void NextCommandExecute()
        {
            _context.CellsReference = ImportCellsHelper.GetSimplifiedCellsReference(SelectedCells);
            _context.SelectedCellsCount = _selectedCellsCount;
            _context.Builder.Measurements = new[] { new MatrixWithDetectionTechnology() { Matrix = new assayMatrix() { Id = "Raw", Name = "Raw", Type = assayMatrixType.Raw } } };

            WizardStepViewModelBase nextVM;
            if (IsConfigureMetaImport == false)
            {
                nextVM = _context.IsDimensionsSet ? ThreadingHelper.CreateWizardStepInUIThread<ProtocolBrowserStepViewModel2>(_context, true)
                                                         : ThreadingHelper.CreateWizardStepInUIThread<ProtocolBrowserStepViewModel>(_context, true);
            }
            else
            {
                nextVM = ThreadingHelper.CreateWizardStepInUIThread<ExcelMetaImportStepViewModel>(_context);
            }
            RaiseNavigatingTo(nextVM);
        }

        public void ZoomIn()
        {
            Zoom(true);
        }

        public void ZoomOut()
        {
            Zoom(false);
        }

        /// <summary>
        /// Changes the active sheet's zoom under a workbook lock. Zoom works only while the current
        /// value is between 10 and 400; outside that range nothing changes. Below 100 a step is 10
        /// and above 100 it is 20. At exactly 100 zooming in gives 120 and zooming out gives 90.
        /// From 400 one more zoom in reaches 420, after which the 400 check blocks further changes.
        /// </summary>
        private void Zoom(bool zoomIn)
        {
            WorkbookLocker locker = null;
            try
            {
                locker = WorkbookLocker.Lock(Workbook);
                if ((Workbook.ActiveWorksheet.WindowInfo.Zoom <= 400))
                {
                    if ((Workbook.ActiveWorksheet.WindowInfo.Zoom >= ZoomFactor))
                    {
                        Workbook.ActiveWorksheet.WindowInfo.Zoom = Workbook.ActiveWorksheet.WindowInfo.Zoom + (zoomIn ? (Workbook.ActiveWorksheet.WindowInfo.Zoom < 100 ? 1 : 2) * ZoomFactor : (Workbook.ActiveWorksheet.WindowInfo.Zoom <= 100 ? -1 : -2) * ZoomFactor);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Zoom in for Sheet View failed.", ex);
            }
            finally
            {
                if (locker != null)
                    locker.Dispose();
            }
        }
    }
}
