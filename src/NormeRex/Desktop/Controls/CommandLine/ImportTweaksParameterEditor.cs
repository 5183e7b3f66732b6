using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Validation;
using System.IO;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Adds an editor experience allowing for the import of assay tweaks files.
    /// </summary>
    public class ImportTweaksParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The dependency injection container (cannot be null).</param>
        /// <param name="parameters">The parameters object to modify (cannot be null).</param>
        public ImportTweaksParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) :
            base(container, parameters)
        {
            // The settings provider is resolved once here; IsTweaksAutoSaveBehavior reads
            // SaveChangesToProtocol from it on every evaluation.
            _localSettingsProvider = Container.Resolve<ILocalSettingsProvider>();

            // enable the command line option to choose a tweaks file
            IsEnabled = true;

            // initialize current selection
            _isIncluded = !string.IsNullOrEmpty(parameters.TweaksFilePath);
            // Backing fields are set directly so construction does not write back to Parameters or
            // raise ParametersUpdated.
            _protocolTweaksFilePath = parameters.TweaksFilePath;
            // Whatever save choice the launch parameters already carry is kept, even when no
            // tweaks file is given.
            _saveTweaksToProtocol = parameters.TweaksSaveProtocol;

            // Validation below depends on IsIncluded, so a path that fails File.Exists is only an
            // error while the option is checked.
            BrowseCommand = new RelayCommand(Browse);

            // add validation
            AddRule(() => ProtocolTweaksFilePath,
                new ValidationRule(
                    () => !IsIncluded || !string.IsNullOrEmpty(ProtocolTweaksFilePath), 
                    () => "* Please select a protocol tweaks xml file to launch NormeRex Analysis application with."),
                new ValidationRule(
                    () => !IsIncluded || File.Exists(ProtocolTweaksFilePath), 
                    () => "* Please select a valid protocol tweaks xml file to launch NormeRex Analysis application with."));
        }

        /// <summary>
        /// An interface for accessing application settings.
        /// </summary>
        private ILocalSettingsProvider LocalSettingsProvider => _localSettingsProvider;

        /// <summary>
        /// The file path for the protocol tweaks file.
        /// </summary>
        public string ProtocolTweaksFilePath 
        { 
            get => _protocolTweaksFilePath; 
            set 
            { 
                // Set returns false when the value is unchanged, so Parameters is not rewritten
                // and no update is raised for a repeated value.
                if (!Set(ref _protocolTweaksFilePath, value))
                    return;
                // The path is written through only while the option is checked;
                // OnIsIncludedChanged copies it over when rechecked.
                if (IsIncluded)
                    Parameters.TweaksFilePath = value;
                RaiseParametersUpdated();
            }
        }

        /// <summary>
        /// If true then changes will be saved to the tweaks file on analysis completion.
        /// </summary>
        public bool SaveTweaksToProtocol
        {
            get => _saveTweaksToProtocol;
            set 
            {
                // Same guard as the path setter: an unchanged value raises nothing.
                if (!Set(ref _saveTweaksToProtocol, value))
                    return;
                Parameters.TweaksSaveProtocol = value;
                RaiseParametersUpdated();
            }
        }

        /// <summary>
        /// Checks this system setting to see if tweaks are to be saved automatically on calculation.
        /// </summary>
        private bool SaveChangesToProtocol => LocalSettingsProvider.SaveChangesToProtocol;

        /// <summary>
        /// Returns true if the command line tweaks file will automatically save when calculation is enabled.
        /// Returns false if the user must manually specify a tweaks file to save the protocol.
        /// </summary>
        public bool IsTweaksAutoSaveBehavior =>
            IsIncluded && Parameters.Calculate && SaveChangesToProtocol;

        /// <summary>
        /// Command to launch file open dialog.
        /// </summary>
        public RelayCommand BrowseCommand { get; }

        /// <summary>
        /// Launches the file selection dialog for tweaks files.
        /// </summary>
        private void Browse()
        {
            var fileToBrowse = string.Empty;
            // The dialog starts in the tweaks folder; cancelling leaves the current path
            // untouched.
            if (FileDialog.TryOpenFile(AssayData.TweaksFolderPath, out fileToBrowse, MainWindow.Self, 
                "XML files (*.xml)|*.xml"))
            {
                ProtocolTweaksFilePath = fileToBrowse;
            }
        }

        /// <summary>
        /// Updates internal state with regards to the enablement of editor controls
        /// (ex., UI that is shown based off of certain initialization framework properties).
        /// </summary>
        public override void Update()
        {
            // if tweaks will save automatically we must clear SaveTweaksToProtocol to prevent the UI
            // from displaying an additional option to save the protocol.
            if (IsTweaksAutoSaveBehavior)
                SaveTweaksToProtocol = false;
            // Raised every time because Calculate or the local setting may have changed outside
            // this editor.
            RaisePropertyChanged(nameof(IsTweaksAutoSaveBehavior));
        }

        /// <summary>
        /// Invoked when the IsIncluded value has changed (false to true or true to false). This method
        /// is intended to be overridden for special UI scenarios (such as rule dependency reset etc). If
        /// this method is overridden then the base class functionality should be called FIRST. If this
        /// method is not called then UI will not respond to the change (if ever applicable at all).
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            // enable/disable the command line option to choose a tweaks file
            if (IsIncluded)
            {
                // Rechecking restores the values kept in the fields, so a path chosen before
                // unchecking is not lost.
                Parameters.TweaksFilePath = ProtocolTweaksFilePath;
                Parameters.TweaksSaveProtocol = SaveTweaksToProtocol;
            }
            else
            {
                // Unchecking clears the launch settings but keeps the fields, so the UI can show
                // the old choice again.
                Parameters.TweaksFilePath = null;
                Parameters.TweaksSaveProtocol = false;
            }

            // The three properties are raised together because their displayed state depends on
            // IsIncluded.
            RaisePropertyChanged(nameof(ProtocolTweaksFilePath));
            RaisePropertyChanged(nameof(SaveTweaksToProtocol));
            RaisePropertyChanged(nameof(IsTweaksAutoSaveBehavior));
        }

        private readonly ILocalSettingsProvider _localSettingsProvider;
        private string _protocolTweaksFilePath;
        private bool _saveTweaksToProtocol;
    }
}
