using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using System.IO;
using System.Text.RegularExpressions;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Adds an editor experience for changing the protocol that the NormeRex analysis process
    /// will launch with.
    /// </summary>
    public class ProtocolParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="container">The dependency injection container (cannot be null).</param>
        /// <param name="parameters">The parameters object to modify (cannot be null).</param>
        public ProtocolParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters) :
            base(container, parameters)
        {
            // enable the command line option to select protocol
            IsEnabled = true;

            // always include protocol argument
            IsIncluded = true;

            // Validation runs on ProtocolFilePath alone because IsIncluded is always true for this
            // editor.
            BrowseCommand = new RelayCommand(Browse);

            // protocol file will open, set to current file
            _protocolFilePath = parameters.AssayPackageFilePath;

            // Rules run in order: empty, then extension, then existence. A null path gets the
            // first message; the regex rule would throw on null if it were evaluated.
            AddRule(() => ProtocolFilePath,
                new ValidationRule(
                    () => !string.IsNullOrEmpty(ProtocolFilePath),
                    () => "* Please select a protocol to launch NormeRex Analysis application with."),
                new ValidationRule(
                    () => Regex.Match(ProtocolFilePath, @"^(.)+\.assay-protocol+$").Success,
                    () => "* The protocol filename must use an .assay-protocol file extension."),
                new ValidationRule(
                    () => File.Exists(ProtocolFilePath),
                    () => "* Please select a valid protocol to launch NormeRex Analysis application with."));
        }

        /// <summary>
        /// The file path for the protocol file currently bound to the NormeRex application.
        /// </summary>
        public string ProtocolFilePath 
        { 
            // The field starts from AssayPackageFilePath, so an existing launch setting is
            // validated at once.
            get => _protocolFilePath; 
            set 
            { 
                // Unchanged values return early, so Parameters is not rewritten and plug-ins are
                // not notified again.
                if (!Set(ref _protocolFilePath, value))
                    return;

                // change the data path that we will launch with
                Parameters.AssayPackageFilePath = value;

                // notify plug ins we changed
                RaiseParametersUpdated();
            }
        }

        /// <summary>
        /// Command to launch file open dialog.
        /// </summary>
        public RelayCommand BrowseCommand { get; }

        /// <summary>
        /// Launches the file selection dialog for assay protocols.
        /// </summary>
        private void Browse()
        {
            var fileToBrowse = string.Empty;
            // The filter allows only .assay-protocol files; cancelling keeps the current path.
            if (FileDialog.TryOpenFile(AssayData.ProtocolsFolderPath, out fileToBrowse, MainWindow.Self,
                "Assay Protocol|*.assay-protocol"))
            {
                // Assigning through the property updates Parameters and raises the update
                // notification.
                ProtocolFilePath = fileToBrowse;
            }
        }

        /// <summary>
        /// Invoked when the IsIncluded value has changed (false to true or true to false). This method
        /// is intended to be overridden for special UI scenarios (such as rule dependency reset etc). If
        /// this method is overridden then the base class functionality should be called FIRST. If this
        /// method is not called then UI will not respond to the change (if ever applicable at all).
        /// </summary>
        protected override void OnIsIncludedChanged() => RaisePropertyChanged(nameof(ProtocolFilePath));

        private string _protocolFilePath;
    }
}
