/*
 * Edits the field data import for an analysis launch: a data file path and an index into the field
 * data matrix, both copied into the shared AnalysisLaunchParameters. The constructor takes both
 * values and the inclusion flag from those parameters and adds rules that apply only while the
 * option is included. Each setter and the browse command push changes into the parameters.
 * Toggling inclusion writes or clears both values together.
 */
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight.Command;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;



namespace NormeRex.Desktop.Controls.CommandLine
{
    public class ImportFieldParameterEditor : ParameterEditorBase
    {
        private string _importedFieldDataFilePath;
        private string _importedFieldDataIndex;
        private readonly RelayCommand _browseCommand;


        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFieldParameterEditor" /> class.
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public ImportFieldParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) : base(container, parameters)
        {
            IsEnabled = true;
            // Assigning the field directly does not run the IsIncluded setter.
            _isIncluded = parameters.IsFieldDataImportSet;
            _importedFieldDataFilePath = parameters.FieldDataFilePath;
            _importedFieldDataIndex = parameters.FieldDataIndex;
            _browseCommand = new RelayCommand(ExecuteBrowseCommand);

            AddRule(() => ImportedFieldDataFilePath, new IValidationRule[]
            {
                new ValidationRule(() => !IsIncluded || !string.IsNullOrEmpty(ImportedFieldDataFilePath),
                    () => "* Please select a file with Field Data to launch NormeRex Analysis application with."),

                new ValidationRule(() => !IsIncluded || System.IO.File.Exists(ImportedFieldDataFilePath),
                    () => "* Please select a valid file with Field Data to launch NormeRex Analysis application with.")
            });

            // The index must be a run of letters or a positive integer with no leading zero. For
            // example, "B", "ab" and "12" pass, while "0", "07" and "A1" fail.
            AddRule(() => ImportedFieldDataIndex, new IValidationRule[]
            {
                new ValidationRule(() => !IsIncluded || !string.IsNullOrEmpty(ImportedFieldDataIndex),
                    () => "* Please specify Field Data index."),
                new ValidationRule(() => !IsIncluded || Regex.IsMatch(ImportedFieldDataIndex, @"^([a-zA-Z]+|[1-9]\d*)$"),
                    () => "* Please specify a 1-based or character-based index of Field Data Matrix.")
            });
        }

        public string ImportedFieldDataFilePath
        {
            get => _importedFieldDataFilePath;
            set
            {
                // The parameters are updated only when Set reports an actual change.
                if (Set(ref _importedFieldDataFilePath, value))
                {
                    Parameters.FieldDataFilePath = value;
                    RaiseParametersUpdated();
                }
            }
        }

        public string ImportedFieldDataIndex
        {
            get => _importedFieldDataIndex;
            set
            {
                if (Set(ref _importedFieldDataIndex, value))
                {
                    Parameters.FieldDataIndex = value;
                    RaiseParametersUpdated();
                }
            }
        }

        public RelayCommand BrowseCommand => _browseCommand;

        private void ExecuteBrowseCommand()
        {
            // Only .txt files are offered, and cancelling keeps the current path.
            if (FileDialog.TryOpenMeasurementsFile(out string result, MainWindow.Self, "Txt files (*.txt)|*.txt", string.Empty))
            {
                ImportedFieldDataFilePath = result;
            }
        }


        /// <summary>
        /// Raises an event when IsIncluded changes.
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            // Path and index move as a pair, and this editor's own copies survive exclusion.
            if (IsIncluded)
            {
                Parameters.FieldDataFilePath = ImportedFieldDataFilePath;
                Parameters.FieldDataIndex = ImportedFieldDataIndex;
            }
            else
            {
                Parameters.FieldDataFilePath = string.Empty;
                Parameters.FieldDataIndex = string.Empty;
            }

            // Both properties' rules depend on IsIncluded, so listeners are told to read both
            // again.
            RaisePropertyChanged(nameof(ImportedFieldDataFilePath));
            RaisePropertyChanged(nameof(ImportedFieldDataIndex));
        }
    }
}
