/*
 * Lets the user choose a text file of container IDs for an analysis launch, and keeps the chosen
 * path and the inclusion flag in step with the shared AnalysisLaunchParameters. The constructor
 * copies its starting state from those parameters and adds rules on the path that apply only while
 * the option is included. The browse command and the path setter both go through
 * ImportedContainerIDsPath, which writes the parameters. Update reads the current assay and can
 * relabel the option so that it asks for analyte names.
 */
using System.Linq.Expressions;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Validation;



namespace NormeRex.Desktop.Controls.CommandLine
{
    public class ImportContainersIdsParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Holds only the noun; the getter wraps it as "Import …:".
        /// </summary>
        private string _containerIDsLabelText = "Container IDs";
        
        private readonly IAssayGateway assayGateway;
        private string _importedContainerIDsPath;
        private readonly RelayCommand _browseCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportContainersIdsParameterEditor" /> class.
        /// </summary>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        public ImportContainersIdsParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) : base(container, parameters)
        {
            assayGateway = container.Resolve<IAssayGateway>();
            IsEnabled = true;
            // Assigning the backing field does not run the IsIncluded setter during construction.
            _isIncluded = parameters.IsContainerIDsImportSet;
            _importedContainerIDsPath = parameters.ContainerIDsFilePath;
            _browseCommand = new RelayCommand(ExecuteBrowseCommand);

            // Both rules pass whenever the option is excluded. When it is included, a null or
            // empty path fails the first rule, and a path to a file that does not exist fails the
            // second.
            AddRule(() => ImportedContainerIDsPath, new IValidationRule[]
            {
                new ValidationRule(() => !IsIncluded || !string.IsNullOrEmpty(ImportedContainerIDsPath),
                    () => "* Please select a file with Container IDs to launch NormeRex Analysis application with."),

                new ValidationRule(() => !IsIncluded || System.IO.File.Exists(ImportedContainerIDsPath),
                    () => "* Please select a valid file with Container IDs to launch NormeRex Analysis application with.")
            });
        }

        /// <summary>
        /// Gets the assay gateway.
        /// </summary>
        /// <value>The assay gateway.</value>
        private IAssayGateway AssayGateway => assayGateway;

        /// <summary>
        /// Gets or sets the label of the parameter.
        /// </summary>
        /// <value>The label of the parameter.</value>
        public string ContainerIDsLabelText
        {
            // For example, "Analyte Names" is shown as "Import Analyte Names:".
            get => "Import " + _containerIDsLabelText + ":";
            set => Set(ref _containerIDsLabelText, value);
        }

        public string ImportedContainerIDsPath
        {
            get => _importedContainerIDsPath;
            set
            {
                // The parameters are written and the update is raised only when Set reports a
                // change, so choosing the same file again does nothing more.
                if (Set(ref _importedContainerIDsPath, value))
                {
                    Parameters.ContainerIDsFilePath = value;
                    RaiseParametersUpdated();
                }
            }
        }

        public RelayCommand BrowseCommand => _browseCommand;

        private void ExecuteBrowseCommand()
        {
            // A cancelled dialog leaves the current path unchanged.
            if (FileDialog.TryOpenMeasurementsFile(out string result, MainWindow.Self, "Txt files (*.txt)|*.txt", string.Empty))
            {
                ImportedContainerIDsPath = result;
            }
        }


        /// <summary>
        /// Raises an event when IsIncluded changes.
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            // Excluding clears the launch value but keeps this editor's path, so including again
            // restores the earlier choice.
            Parameters.ContainerIDsFilePath = IsIncluded ? ImportedContainerIDsPath : string.Empty;
            // The path's rules depend on IsIncluded, so listeners are told to read the path again.
            RaisePropertyChanged(nameof(ImportedContainerIDsPath));
        }

        /// <summary>
        /// Updates parameter editor.
        /// </summary>
        public override void Update()
        {
            UpdateViewModel();
        }

        /// <summary>
        /// Updates view model.
        /// </summary>
        private void UpdateViewModel()
        {
            var assay = AssayGateway.Get();
            // With no assay, the label keeps its last text, which starts as Container IDs.
            if (assay is null) return;

            ContainerIDsLabelText = GetContainerIDsLabelText(assay);
        }

        /// <summary>
        /// Gets the container IDs label text.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <returns>System.String.</returns>
        private string GetContainerIDsLabelText(assay assay)
        {
            // Both the Specified flag and the ByPlex value are needed; ByPlex with its flag false
            // still gives Container IDs.
            if (assay.containerSampleHandlingSpecified && assay.containerSampleHandling == assayContainerSampleHandling.ByPlex)
                return "Analyte Names";

            return "Container IDs";
        }


    }
}
