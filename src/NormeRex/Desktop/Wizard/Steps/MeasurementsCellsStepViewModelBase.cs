/*
 * Measurement-specific cells step. It fills the shared workbook selector with the default
 * measurements file name, the spreadsheet file, the measurements and any stored cell references
 * from the settings. It gives subclasses helpers to read and check the user's cell selection.
 * Moving back clears the chosen file and references and disposes the workbook.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class MeasurementsCellsStepViewModelBase:CellsImportStepViewModelBase<WorkbookSelectorViewModel>
    {
        private readonly IMessageBoxManager messageBoxManager;
        private bool _isConfigureMetaImport;

        protected MeasurementsCellsStepViewModelBase(IDependencyContainer container)
            :base(container)
        {
            messageBoxManager = container.Resolve<IMessageBoxManager>();
            // Both buttons start enabled. On the first Activate the base class replaces
            // IsNextButtonAvailable with whether the workbook initialized.
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
        }

        private IMessageBoxManager MessageBox => messageBoxManager;

        public bool IsConfigureMetaImport
        {
            get => _isConfigureMetaImport;
            set => Set( ref _isConfigureMetaImport, value );
        }

        /// <summary>
        /// WorkbookName is set before Init, which receives the file, the measurements and any
        /// previously stored CellsReferences.
        /// </summary>
        protected override void InitWorkbook()
        {
            Workbook.WorkbookName = Settings.GetDefaultMeasurementsFileName();
            Workbook.Init(
                Settings.SpreadsheetFile,
                Settings.Measurements,
                Settings.CellsReferences);
        }

        protected CellsReferences GetSelection() => Workbook.GetCellsSelection();

        /// <summary>
        /// A selection passes only when it has data references. Otherwise the base-class
        /// exclamation warning is shown and false is returned.
        /// </summary>
        protected bool ValidateSelection( CellsReferences references )
        {
            if (references.HasDataReferences())
            {
                return true;
            }
            ShowInvalidSelectionWarning();
            return false;
        }

        /// <summary>
        /// Clears the stored references and spreadsheet file from the shared settings, then
        /// disposes the workbook. The base class's initialized flag is not reset here.
        /// </summary>
        protected override void OnMoveBack()
        {
            Settings.CellsReferences = null;
            Settings.SpreadsheetFile = null;
            Workbook.Dispose();
        }
    }
}
