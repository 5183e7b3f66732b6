/*
 * Shared base for wizard steps in which the user picks spreadsheet cells to import. Activate does
 * its setup only once. It sets the tip text, falls back to the preview file when no spreadsheet
 * file is set, calls the subclass's InitWorkbook, and then enables Next only if the workbook
 * reports itself initialized. Helpers build the warning, error and debug-log texts from the
 * settings' target data type and file selection.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Import;
using DataType = NormeRex.Data.DataType;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class CellsImportStepViewModelBase<TWorkbook>:WizardStepViewModelBase
        where TWorkbook:WorkbookSelectorViewModelBase
    {

        private readonly IMessageBoxManager messageBoxManager;
        private string _actionTipText;
        private readonly TWorkbook _spreadsheetViewModel;
        /// <summary>
        /// Set at the end of the first Activate. Once it is true, later Activate calls return at
        /// once without calling base.Activate or rebuilding the workbook.
        /// </summary>
        private bool _isInitialized;


        protected abstract string WizardTitle { get; }

        /// <summary>
        /// Read afresh on each use by Activate and the helpers below. Activate also writes
        /// SpreadsheetFile back into it.
        /// </summary>
        protected abstract ImportWizardContextBase Settings { get; }

        protected CellsImportStepViewModelBase(IDependencyContainer container):base(container)
        {
            messageBoxManager = container.Resolve<IMessageBoxManager>();
            _spreadsheetViewModel = container.Resolve<TWorkbook>();
        }

        protected IMessageBoxManager MessageBoxManager => messageBoxManager;

        public string ActionTipText
        {
            get => _actionTipText;
            private set => Set( ref _actionTipText, value );
        }

        public TWorkbook Workbook => _spreadsheetViewModel;

        private bool IsInitialized
        {
            get => _isInitialized;
            set => _isInitialized = value;
        }

        public override void Activate()
        {
            if (IsInitialized)
            {
                return;
            }
            base.Activate();

            ActionTipText = GetActionTip();
            
            ImportWizardContextBase settings = Settings;

            // SpreadsheetFile is taken from PreviewFile only when it is null, so a file already
            // set in the settings is kept.
            if (settings.SpreadsheetFile == null)
            {
                settings.SpreadsheetFile = settings.PreviewFile;
            }

            InitWorkbook();
            // Next becomes available only if InitWorkbook left the workbook initialized. This
            // replaces any value set earlier in a constructor.
            IsNextButtonAvailable = Workbook.IsInitialized;
            IsInitialized = true;
        }

        private string GetActionTip()
        {
            string text = $"Please select {GetTargetDataTypeName()} to import and then press Next.";
            // For a multi-file selection a second line is appended. For numeric values the tip
            // reads 'Please select numeric values to import and then press Next.', then a newline
            // and the note that the selection is reused.
            if (!Settings.FileSelection.IsSingle)
            {
                text += $"{Environment.NewLine}(The same selection will be used for all specified files.)";
            }
            return text;
        }

        protected abstract void InitWorkbook();

        protected void ShowInvalidSelectionWarning()
        {
            MessageBoxManager.Show(
                GetInvalidSelectionMessage(),
                WizardTitle,
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Returns fixed text, whatever Settings.TargetDataType is.
        /// </summary>
        private string GetInvalidSelectionMessage()
        {
            return "The import selection is not specified. Please select the measurement data to import.";
        }

        private string GetTargetDataTypeName()
        {
            // Maps the target type to a noun phrase for the tip and the log. Any type not listed
            // falls back to 'data values'.
            switch (Settings.TargetDataType)
            {
                case DataType.Measurements :
                    return "measurement data";
                case DataType.ListNumeric :
                    return "numeric values";
                case DataType.SingleNumeric:
                    return "a single numeric value";
                default:
                    return "data values";
            }
        }
        
        protected ErrorDetails GetGenericImportError()
        {
            return new ErrorDetails("The import has failed unexpectedly. Please proceed to the application log for further information.");
        }

        protected void LogImportStarted()
        {
            var targetTypeName = GetTargetDataTypeName();
            var text = $"Started {targetTypeName} import from file";
            // For several files, 's:' turns 'file' into 'files:' and each file follows on its own
            // line, formatted through its ToString by String.Join. Two files give 'Started
            // measurement data import from files:', then one line per file. A single file is
            // appended after ': '.
            if (!Settings.FileSelection.IsSingle)
            {
                IEnumerable<IFile> files = Settings.FileSelection.EnumerateFiles();
                text += $"s:\n{String.Join("\n", files)}";
            }
            else
            {
                text = $"{text}: {Settings.FileSelection.File}";
            }
            Log.Debug(text);
        }
    }
}
