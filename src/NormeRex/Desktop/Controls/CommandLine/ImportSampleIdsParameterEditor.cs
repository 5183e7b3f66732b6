/*
 * Edits the sample IDs file for an analysis launch, and keeps the chosen path and the inclusion
 * flag in step with the shared AnalysisLaunchParameters. Rules on the path apply only while the
 * option is included. The path setter, fed by the browse command, writes the parameters and
 * announces each change.
 */
using System.Linq.Expressions;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;



namespace NormeRex.Desktop.Controls.CommandLine
{
    public class ImportSampleIdsParameterEditor : ParameterEditorBase
    {
        private string _sampleIDsFilePath;
        private readonly RelayCommand _browseCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSampleIdsParameterEditor" /> class.
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public ImportSampleIdsParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) : base(container, parameters)
        {
            IsEnabled = true;
            // Assigning the field directly does not run the IsIncluded setter.
            _isIncluded = parameters.IsSampleIDsImportSet;
            _sampleIDsFilePath = parameters.SampleIDsFilePath;
            _browseCommand = new RelayCommand(ExecuteBrowseCommand);

            // When the option is included, a null or empty path fails the first rule and a path to
            // no existing file fails the second. When it is excluded, both pass.
            AddRule(() => ImportedSampleIDsPath, new IValidationRule[]
            {
                new ValidationRule(() => !IsIncluded || !string.IsNullOrEmpty(ImportedSampleIDsPath),
                    () => "* Please select a file with Sample IDs to launch NormeRex Analysis application with."),

                new ValidationRule(() => !IsIncluded || System.IO.File.Exists(ImportedSampleIDsPath),
                    () => "* Please select a valid file with Sample IDs to launch NormeRex Analysis application with.")
            });
        }

        public string ImportedSampleIDsPath
        {
            get => _sampleIDsFilePath;
            set
            {
                // The parameters are written only when Set reports a change.
                if (Set(ref _sampleIDsFilePath, value))
                {
                    Parameters.SampleIDsFilePath = value;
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
                ImportedSampleIDsPath = result;
            }
        }


        /// <summary>
        /// Raises an event when IsIncluded changes.
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            // Excluding clears only the launch value and keeps this editor's path, so including
            // again restores it.
            Parameters.SampleIDsFilePath = IsIncluded ? ImportedSampleIDsPath : string.Empty;
            RaisePropertyChanged(nameof(ImportedSampleIDsPath));
        }
    }
}
