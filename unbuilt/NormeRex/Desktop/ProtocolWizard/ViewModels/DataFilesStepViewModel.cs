using System;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Dialogs.Helpers;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.Desktop.Shared;
using Microsoft.Win32;
using NormeRex.Data.Xml;
using NormeRex.Desktop.ProtocolWizard.Wizard.Helpers;
using NormeRex.ImportMethods;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    /// <summary>
    /// Class encapsulating the "Data files selector" view for the Protocol Wizard.
    /// </summary>
    public class DataFilesStepViewModel : ProtocolWizardStepViewModelBase
    {
        #region Private fields

        private readonly DataFilesSelectorViewModel selector;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets an instance containing data files selection logic and data.
        /// </summary>
        public DataFilesSelectorViewModel Selector
        {
            get { return selector; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="DataFilesStepViewModel"/> class.
        /// </summary>
        /// <param name="context">
        /// The wizard context.
        /// </param>
        public DataFilesStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            // The three flags configure the selector; their meaning lies in
            // DataFilesSelectorViewModel.
            selector = new DataFilesSelectorViewModel(true, true, false);

            NextCommand = new RelayCommand(NextCommandExecute);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Removes the "Back" button from this step's UI, thus disallowing backward navigation to a pointless (empty) "Please select an import format" step.
        /// This method is meant to be called when the intention is to redo the import process by invoking a routine that performs this step's logic in reverse,
        /// as it is the case for the script based import process, described issue ID W-96.
        /// </summary>
        public void DisableBackwardNavigation()
        {
            // (... this "back" button still needs to show-up until a scripted import process is needed,
            // when not doing so -I.e. always hiding the "back" button- produces issue ID W-96 ...)
            IsBackButtonAvailable = false;
        }
        #endregion

        #region Internal methods
        private void NextCommandExecute()
        {
            // Validate data files before processing.
            if (!Selector.ValidateConfiguration("New Protocol Wizard"))
                return;

            // Collect import data.
            _context.RawFilesSelection = Selector.GetImportFilesSelection();

            // Temporary values. Needed by PlateImportMethod.
            _context.Width = 0;
            // The size is zeroed so the plate import works out the real width and height from the
            // files instead of reusing earlier values.
            _context.Height = 0;

            _context.Builder.Measurements = ProtocolOperations.DefaultMeasurements;

            // Check if we should import measurements, or should we skip import step.
            bool ExcelRouteNeeded = ImportMethodHelper.IsCellsImportMethodSource(_context.RawFilesSelection.GetFirstOrSingle());

            // When automatic import is not offered at all, every selection goes through the
            // spreadsheet import step, whatever its file type.
            if (Selector.AutoImportMeasurementsEnabled)
            {
                // With automatic import switched off, spreadsheet files go to the spreadsheet step
                // and all other files go to manual data type selection; with it switched on, both
                // fall through to the background import.
                if (!Selector.AutoImportMeasurements && !ExcelRouteNeeded)
                {
                    // Skip step.
                    _context.IsFallbackImport = true;
                    RaiseNavigatingTo(new DataTypeStepViewModel(_context));
                    return;
                }
                else if (!Selector.AutoImportMeasurements & ExcelRouteNeeded)
                {
                    // Skip step.
                    _context.IsExcelFileImport = true;
                    RaiseNavigatingTo(new ExcelImportStepViewModel(_context));
                    return;
                }
            }
            else
            {
                // Skip step.
                _context.IsExcelFileImport = true;
                RaiseNavigatingTo(new ExcelImportStepViewModel(_context));
                return;
            }

            // Navigate.
            var nextStep = new ProgressStepViewModel(_context, GetNextStep);
            // The import runs behind a progress step, and GetNextStep picks the following step
            // from its result.
            RaiseNavigatingTo(nextStep);
        }

        protected override bool BackCommandCanExecute()
        {
            // While the button is hidden, the command is also disabled, so keyboard shortcuts
            // cannot navigate back either.
            if (!IsBackButtonAvailable)
                return false;

            return base.BackCommandCanExecute();
        }

        protected override void BackCommandExecute()
        {
            if (!IsBackButtonAvailable)
                return;

            // NOTE: it's impossible to force the use of a new instance of the ProtocolWizardContext object to keep
            // track of a change of import method (to a Scripted Import). This is needed when a 
            // script import is needed and validation fails, where by design the wizard will nagivate back to this
            // step to allow file selection. We thus need to make some fixes to the context object after returning 
            // from such navigation, as invoking that navigation cannot be made to use a new context object.
            // Please note this is NOT acceptable design & is a shortcoming of the legacy implementation of the
            // ProtocolWizardContext and what it holds. These classes need to be refactored, and definitely included 
            // as part of the MVVM transition or at least toied-with in this area of the system as part of the scristpted 
            // import refactoring/implementation rewrite.
            base.BackCommandExecute();
            // The context is reused after going back, so spreadsheet and import state are reset
            // here to keep the next attempt from inheriting them.
            _context.IsExcelFileImport = false;
            _context.ClearImportedData();  // RESET THE CONTEXT  (i.e. ensure to clean container size and use of scripts to avoid ending in an unnecessary ImportAllStep)
        }

        private ProtocolWizardStepViewModelBase GetNextStep(out string strMessage)
        {
            strMessage = null;

            // The checks below run in priority order: success, XML measurements, script errors,
            // data or format errors, then spreadsheet and generic fallbacks.
            var importResult = ProtocolOperations.ImportMeasurementsFromFile(_context, null, ProtocolOperations.DefaultMeasurements);

            if (importResult.Success)
            {
                return new MeasurementsPreviewStepViewModel(_context);
            }

            if (importResult.XmlMeasurements != null)
            {
                return new DataTypeStepViewModel(_context, true);
            }
            
            if (importResult.CellsScriptsImportError != null)
            {
                return new ImportScriptEditorViewModel(_context, importResult.CellsScriptsImportError.ImportScriptFilePaths);
            }
            
            if (importResult.InvalidImportedDataException != null || importResult.FormatException != null)
            {
                // Returning null with a message keeps the wizard on the current step and shows the
                // error text to the user.
                strMessage = importResult.ErrorMessage;
                return null;
            }

            if (ImportMethodHelper.IsCellsImportMethodSource(_context.RawFilesSelection.GetFirstOrSingle()))
            {
                _context.IsExcelFileImport = true;
                // This may run off the UI thread, so the steps it builds are created through the
                // UI-thread helper.
                return ThreadingHelper.CreateWizardStepInUIThread<ExcelImportStepViewModel>(_context);
            }
            
            // Not recognized file extension (or invalid file format, or any other case).
            _context.IsFallbackImport = true;
            return ThreadingHelper.CreateWizardStepInUIThread<DataTypeStepViewModel>(_context);
        }

        #endregion
    }
}
