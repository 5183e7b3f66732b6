/*
 * Hosts a spreadsheet view for a workbook file and reports its load state, error text and zoom
 * commands to derived view models. The constructor builds a sandbox and the view and hooks the
 * view's events. Init loads only when given a different file, and DoLoad opens a sandbox copy in
 * the view, then opens a separate reader over the file itself. Selection events are ignored until
 * a load succeeds, and with a non-default selection mode a range selection is cut down to its
 * first cell. Dispose unhooks the view and releases the workbook set, the reader and the sandbox.
 */
using NormeRex.Common.Desktop;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class WorkbookSelectorViewModelBase : GalaSoft.MvvmLight.ObservableObject, System.IDisposable
    {
        protected WorkbookSelectorViewModelBase(NormeRex.PlugIns.IO.ISandboxBuilder sandboxBuilder, NormeRex.PlugIns.Logging.ILog log)
        {
            _sandboxBuilder = sandboxBuilder ?? throw new System.ArgumentNullException(nameof(sandboxBuilder));
            _log = log ?? throw new System.ArgumentNullException(nameof(log));
            // The sandbox is built once per instance, is reused by every later load and is
            // disposed only in Cleanup.
            _sandbox = sandboxBuilder.Build();
            // The view is created here so that it exists and has its handlers attached before any
            // Init call.
            _workbook = CreateSheetView();

            _zoomIn = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(OnZoomIn);
            _zoomOut = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(OnZoomOut);
        }

        #region Private Members

        private NormeRex.PlugIns.IO.ISandboxBuilder SandboxBuilder => _sandboxBuilder;
        protected NormeRex.PlugIns.Logging.ILog Log => _log;

        /// <summary>
        /// HandleError picks this text when an InvalidOperationException's message contains "Excel
        /// 95".
        /// </summary>
        private const string ExcelVersion95ErrorMessage = "Excel 95 workbooks are not supported. Please open the workbook in Excel and save as an Excel 97 or later workbook and try again.";

        /// <summary>
        /// The {0} placeholder receives the exception message, so the user sees the underlying
        /// cause.
        /// </summary>
        private const string WorkbookOpenErrorMessage = "The workbook file could not be loaded. {0}\r\nPlease ensure that the file is not corrupted and contact support for further assistance.";

        private bool _isDisposing;

        private bool IsDisposing
        {
            get => _isDisposing;
            set => _isDisposing = value;
        }

        private readonly NormeRex.PlugIns.IO.ISandboxBuilder _sandboxBuilder;
        private readonly NormeRex.PlugIns.Logging.ILog _log;
        private readonly NormeRex.PlugIns.IO.ISandbox _sandbox;
        private NormeRex.PlugIns.IO.ISandbox Sandbox => _sandbox;

        private readonly SpreadsheetGear.Windows.Controls.WorkbookView _workbook;
        public SpreadsheetGear.Windows.Controls.WorkbookView Workbook => _workbook;

        private PlugIns.ImportMethod.IImportFile _workbookFile;

        private PlugIns.ImportMethod.IImportFile WorkbookFile
        {
            get => _workbookFile;
            set => _workbookFile = value;
        }

        private NormeRex.Data.Cells.ExcelReader _reader;
        protected NormeRex.Data.Cells.ExcelReader Reader
        {
            get => _reader;
            private set => _reader = value;
        }

        private string _workbookName;
        public string WorkbookName
        {
            get => _workbookName;
            set => _workbookName = value;
        }

        private CellSelectionMode _selectionMode;
        public CellSelectionMode SelectionMode
        {
            get => _selectionMode;
            set => _selectionMode = value;
        }

        private bool _isInitialized;
        public bool IsInitialized
        {
            get => _isInitialized;
            private set => _isInitialized = value;
        }


        private bool _isInvalid;

        public bool IsInvalid
        {
            get => _isInvalid;
            // Set raises property-changed notifications, so bound views update; IsInitialized
            // raises none.
            private set => Set(ref _isInvalid, value);
        }


        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => Set(ref _errorMessage, value);
        }

        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand _zoomIn;
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ZoomInCommand => _zoomIn;

        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand _zoomOut;
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ZoomOutCommand => _zoomOut;

        private SpreadsheetGear.Windows.Controls.WorkbookView CreateSheetView()
        {
            var sheetView = new SpreadsheetGear.Windows.Controls.WorkbookView
            {
                Name = "WorkBook",
            };

            sheetView.ActiveTabChanged += OnActiveTabChanged_EventHandler;
            sheetView.ShowError += OnShowError_EventHandler;

            sheetView.RangeSelectionChanging += OnRangeSelectionChanging;
            sheetView.RangeSelectionChanged += OnRangeSelectionChanged;

            return sheetView;
        }

        /// <summary>
        /// Called only after a successful load, once the view has applied a selection change.
        /// </summary>
        protected abstract void OnSelectionChanged(SpreadsheetGear.Windows.Controls.RangeSelectionChangedEventArgs e);


        #endregion

        protected void Init(NormeRex.PlugIns.ImportMethod.IImportFile workbookFile)
        {
            // Passing the same file again (by Equals) skips the reload; the first call, with no
            // stored file, always loads.
            if (this.WorkbookFile == null || !this.WorkbookFile.Equals(workbookFile))
                DoLoad(workbookFile);
        }

        private void DoLoad(NormeRex.PlugIns.ImportMethod.IImportFile workbookFile)
        {
            // The file is stored before loading is attempted, so a failed file passed to Init
            // again is not retried.
            this.WorkbookFile = workbookFile;
            // Cleared first so the selection handlers ignore events raised while the view is
            // reloading.
            this.IsInitialized = false;

            this.IsInvalid = false;

            try
            {
                this.Workbook.WithLock(() =>
                {
                    // The view opens the copy written into the sandbox rather than the source
                    // file, parsed with the current culture.
                    var book = SpreadsheetGear.Factory.GetWorkbook(CopyToSandbox().Path, System.Globalization.CultureInfo.CurrentCulture);
                    this.Workbook.ActiveWorkbook = book;
                    SpreadSheetGearHelper.ConfigureWorkbook(this.Workbook);
                    // The first sheet is made active and prepared here; ActiveTabChanged prepares
                    // the sheets the user switches to later.
                    this.Workbook.ActiveSheet = this.Workbook.ActiveWorkbook.Sheets[0];
                    SpreadSheetGearHelper.InitWorksheet(this.Workbook.ActiveWorksheet);
                });

                // The previous reader is disposed before it is replaced, so repeated loads do not
                // leave older readers open.
                this.Reader?.Dispose();
                this.Reader = new NormeRex.Data.Cells.ExcelReader(this.WorkbookFile.OpenRead());

                // Only reached when both the view and the reader loaded without throwing.
                this.IsInitialized = true;
            }
            catch (System.Exception ex)
            {
                // ErrorMessage is set before IsInvalid, so anything reacting to IsInvalid already
                // finds the text; IsInitialized stays false.
                this.ErrorMessage = HandleError(ex);
                this.IsInvalid = true;
            }
        }

        private NormeRex.PlugIns.IO.IFile CopyToSandbox()
        {
            return this.WorkbookFile.WriteTo(Sandbox);
        }

        private string HandleError(System.Exception exception)
        {
            Log.Error("Report initialization failed.", exception);
            // For example, an InvalidOperationException whose message mentions "Excel 95" yields
            // the fixed advice, while an IOException "File in use" yields the general text with
            // "File in use" filled in.
            return exception is System.InvalidOperationException && exception.Message.Contains("Excel 95")
                ? ExcelVersion95ErrorMessage
                : string.Format(WorkbookOpenErrorMessage, exception.Message);
        }

        private void OnRangeSelectionChanging(object sender, SpreadsheetGear.Windows.Controls.RangeSelectionChangingEventArgs e)
        {
            if (!this.IsInitialized)
                return;

            // Any mode other than the enum's default value restricts the selection to a single
            // cell.
            if (this.SelectionMode != default(CellSelectionMode))
                ProcessRangeSelectionToCell(e);
        }

        /// <summary>
        /// Dragging from A1 to C3, for example, cancels that range and activates A1, leaving A1 as
        /// the only selected cell.
        /// </summary>
        private void ProcessRangeSelectionToCell(SpreadsheetGear.Windows.Controls.RangeSelectionChangingEventArgs e)
        {
            //Cancel the selection change.
            e.Cancel = true;

            //Activate the first selected cell. That will automatically set the selection to the active cell.
            e.RangeSelection[0, 0].Activate();
        }

        private void OnRangeSelectionChanged(object sender, SpreadsheetGear.Windows.Controls.RangeSelectionChangedEventArgs e)
        {
            if (!this.IsInitialized)
                return;


            // Derived classes receive the change only once a workbook is fully loaded.
            OnSelectionChanged(e);
        }

        private void OnActiveTabChanged_EventHandler(object sender, SpreadsheetGear.Windows.Controls.ActiveTabChangedEventArgs e)
        {
            SpreadSheetGearHelper.InitWorksheet(e.Sheet);
        }

        private void OnShowError_EventHandler(object sender, SpreadsheetGear.Windows.Controls.ShowErrorEventArgs e)
        {
            // Marking the event handled keeps the view from showing its own error prompt.
            e.Handled = true;
        }

        private void OnZoomIn()
        {
            // true zooms in; OnZoomOut passes false for the same helper.
            SpreadSheetGearHelper.ZoomSheetView(this.Workbook, true);
        }

        private void OnZoomOut()
        {
            SpreadSheetGearHelper.ZoomSheetView(this.Workbook, false);
        }

        #region IDisposable

        ~WorkbookSelectorViewModelBase()
        {
            // The finalizer passes false, so it touches none of the managed objects.
            Cleanup(false);
        }

        public void Dispose()
        {
            // Finalization is suppressed before cleanup runs, so the finalizer never runs after an
            // explicit Dispose.
            System.GC.SuppressFinalize(this);
            Cleanup(true);
        }

        private void Cleanup(bool disposing)
        {
            // From the finalizer the view belongs to the UI thread and the objects below may be
            // finalized already, so they are left alone; the sandbox removes its folder itself.
            if (!disposing)
                return;

            // Handlers are detached on every Dispose call, even after a failed load, so the view
            // stops calling into this instance.
            this.Workbook.ActiveTabChanged -= OnActiveTabChanged_EventHandler;
            this.Workbook.ShowError -= OnShowError_EventHandler;
            this.Workbook.RangeSelectionChanging -= OnRangeSelectionChanging;
            this.Workbook.RangeSelectionChanged -= OnRangeSelectionChanged;

            // After a failed load, or once an earlier call has got past this point, nothing below
            // runs.
            if (IsInvalid || IsDisposing)
                return;

            // Set before disposing so a second call from Dispose returns early instead of
            // disposing again.
            IsDisposing = true;

            // Disposing the view's workbook set releases the workbook opened from the sandbox
            // copy.
            this.Workbook?.ActiveWorkbookSet?.Dispose();
            this.Reader?.Dispose();
            this.Sandbox.Dispose();
        }

        #endregion
    }
}
