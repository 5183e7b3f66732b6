/*
 * Edits the raw data file for an analysis launch, and keeps the chosen path and the inclusion flag
 * in step with the shared AnalysisLaunchParameters. Rules on the path apply only while the option
 * is included. The path setter, fed by the browse command, writes the parameters and announces
 * each change.
 */
using System.Linq.Expressions;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;



namespace NormeRex.Desktop.Controls.CommandLine
{
    public class ImportRawParameterEditor : ParameterEditorBase
    {
        private string _importedRawDataPath;
        private readonly RelayCommand _browseCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportRawParameterEditor" /> class.
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public ImportRawParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) : base(container, parameters)
        {
            IsEnabled = true;
            // Assigning the field directly does not run the IsIncluded setter.
            _isIncluded = parameters.IsRawDataImportSet;
            _importedRawDataPath = parameters.RawDataFilePath;
            _browseCommand = new RelayCommand(ExecuteBrowseCommand);

            // When the option is included, a null or empty path fails the first rule and a missing
            // file fails the second. When it is excluded, both pass.
            AddRule(() => ImportedRawDataPath, new IValidationRule[]
            {
                new ValidationRule(() => !IsIncluded || !string.IsNullOrEmpty(ImportedRawDataPath),
                    () => "* Please select a file with import data to launch NormeRex Analysis application with."),

                new ValidationRule(() => !IsIncluded || System.IO.File.Exists(ImportedRawDataPath),
                    () => "* Please select a valid file with import data to launch NormeRex Analysis application with.")
            });
        }

        public string ImportedRawDataPath
        {
            get => _importedRawDataPath;
            set
            {
                // The parameters are written only when Set reports a change.
                if (Set(ref _importedRawDataPath, value))
                {
                    Parameters.RawDataFilePath = value;
                    RaiseParametersUpdated();
                }
            }
        }

        public RelayCommand BrowseCommand => _browseCommand;

        private void ExecuteBrowseCommand()
        {
            // Any file type is offered here, and a cancelled dialog leaves the path as it was.
            if (FileDialog.TryOpenMeasurementsFile(out string result, MainWindow.Self, "All files (*.*)|*.*", string.Empty))
            {
                ImportedRawDataPath = result;
            }
        }


        /// <summary>
        /// Raises an event when IsIncluded changes.
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            // Exclusion clears only the launch value, so including again restores the kept path;
            // listeners are then told to read it again.
            Parameters.RawDataFilePath = IsIncluded ? ImportedRawDataPath : string.Empty;
            RaisePropertyChanged(nameof(ImportedRawDataPath));
        }
    }
}
