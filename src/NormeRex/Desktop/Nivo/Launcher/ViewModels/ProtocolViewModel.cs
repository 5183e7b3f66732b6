/*
 * View model for one named protocol, holding which of three mutually exclusive workflows it uses:
 * measure and export (the default), launch a chosen NormeRex protocol file, or launch the new
 * protocol wizard. Turning one flag on clears the other two and raises ConfigurationChanged with a
 * snapshot built by GetConfiguration. ApplyConfig does the reverse, restoring the flags and path
 * from a saved NivoLauncherMeasurement. GetWorkflow maps the flags to a Workflow value.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Nivo.Launcher.Models;
using NormeRex.PlugIns.Configuration;
using System;
using System.Windows.Controls;

namespace NormeRex.Desktop.Nivo.Launcher.ViewModels {
    public class ProtocolViewModel : ViewModelBase {
        private readonly string _name;
        private bool _isMeasureAndExport;
        private bool _isLaunchProtocol;
        private bool _isLaunchNewProtocolWizard;
        private string _normeRexProtocolPath;
        private readonly IAssayData _assayData;

        public ProtocolViewModel(IAssayData assayData, string protocolName) {
            if(string.IsNullOrEmpty(protocolName))
                throw new ArgumentException("Value cannot be null or empty.", nameof(protocolName));
            _assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            _name = protocolName;
            // No handler can be attached yet, so the ConfigurationChanged raised by this default
            // reaches no one.
            IsMeasureAndExport = true;
            _browseCommand = new RelayCommand(HandleBrowseExecute);
        }

        public string Name {
            get { return _name; }
        }

        public bool IsMeasureAndExport {
            get { return _isMeasureAndExport; }
            set {
                // This guard ends the mutual recursion. Setting IsLaunchProtocol true re-enters
                // this setter with false, which stores it and skips the branch. The wizard setter
                // then sees its value is unchanged and returns, so ConfigurationChanged fires
                // once.
                if(_isMeasureAndExport == value)
                    return;
                _isMeasureAndExport = value;
                // Only switching a flag on clears the others and reports a change. Setting the
                // current one to false leaves all three false, and GetWorkflow then falls through
                // to LaunchNPW.
                if(value) {
                    IsLaunchNewProtocolWizard = false;
                    IsLaunchProtocol = false;
                    OnConfigurationChanged();
                }
                // All three flags are raised because this setter may have changed the other two.
                RaisePropertyChanged(() => IsMeasureAndExport);
                RaisePropertyChanged(() => IsLaunchProtocol);
                RaisePropertyChanged(() => IsLaunchNewProtocolWizard);
            }
        }

        public bool IsLaunchProtocol {
            get { return _isLaunchProtocol; }
            set {
                if(_isLaunchProtocol == value)
                    return;
                _isLaunchProtocol = value;
                if(value) {
                    IsMeasureAndExport = false;
                    IsLaunchNewProtocolWizard = false;
                    OnConfigurationChanged();
                }
                RaisePropertyChanged(() => IsMeasureAndExport);
                RaisePropertyChanged(() => IsLaunchProtocol);
                RaisePropertyChanged(() => IsLaunchNewProtocolWizard);
            }
        }

        public bool IsLaunchNewProtocolWizard {
            get { return _isLaunchNewProtocolWizard; }
            set {
                if(_isLaunchNewProtocolWizard == value)
                    return;
                _isLaunchNewProtocolWizard = value;
                if(value) {
                    IsMeasureAndExport = false;
                    IsLaunchProtocol = false;
                    OnConfigurationChanged();
                }
                RaisePropertyChanged(() => IsMeasureAndExport);
                RaisePropertyChanged(() => IsLaunchProtocol);
                RaisePropertyChanged(() => IsLaunchNewProtocolWizard);
            }
        }

        public string NormeRexProtocolPath {
            get { return _normeRexProtocolPath; }
            private set {
                if(_normeRexProtocolPath == value)
                    return;
                _normeRexProtocolPath = value;
                // This fires in every mode, but GetConfiguration includes the path only while
                // IsLaunchProtocol is true.
                OnConfigurationChanged();
                RaisePropertyChanged(() => NormeRexProtocolPath);
                RaisePropertyChanged(() => NormeRexProtocolName);
            }
        }

        public string NormeRexProtocolName {
            get {
                return (string.IsNullOrWhiteSpace(NormeRexProtocolPath)) ?
                    "(Select protocol to launch)" :
                    System.IO.Path.GetFileName(NormeRexProtocolPath);
            }
        }

        private IAssayData AssayData {
            get { return _assayData; }
        }

        #region Browse Handler
        private readonly RelayCommand _browseCommand;

        public RelayCommand BrowseCommand {
            get { return _browseCommand; }
        }

        private void HandleBrowseExecute() {
            var dialog = new Microsoft.Win32.OpenFileDialog() {
                Filter = "NormeRex Protocol Files|*.assay-protocol",
                InitialDirectory = AssayData.ProtocolsFolderPath,
                CheckFileExists = true,
                Multiselect = false
            };
            
            if(dialog.ShowDialog() != true)
                return;
            
            // A file under the protocols folder is stored relative to it; the +1 drops the
            // separator. For example, folder C:\P and file C:\P\a\x.assay-protocol give
            // a\x.assay-protocol. Any other file keeps its full path.
            if(dialog.FileName.StartsWith(AssayData.ProtocolsFolderPath, StringComparison.OrdinalIgnoreCase))
                NormeRexProtocolPath = dialog.FileName.Substring(AssayData.ProtocolsFolderPath.Length + 1);
            else
                NormeRexProtocolPath = dialog.FileName;
        }
        #endregion Browse Handler

        public event EventHandler<NivoLauncherMeasurement> ConfigurationChanged;

        private void OnConfigurationChanged() {
            ConfigurationChanged?.Invoke(this, GetConfiguration());
        }

        public override string ToString() {
            return Name;
        }

        #region Configuration
        public void ApplyConfig(NivoLauncherMeasurement protocolConfig) {
            // Without a Launch attribute the entry means measure and export. A Launch value
            // outside MAA and NPW leaves the current flags unchanged.
            if(!protocolConfig.LaunchSpecified) {
                IsMeasureAndExport = true;
                return;
            }
            switch(protocolConfig.Launch) {
                case NivoLauncherMeasurementLaunch.MAA:
                    IsLaunchProtocol = true;
                    // The path is set after the flag, so the ConfigurationChanged raised by the
                    // path setter already carries the protocol.
                    NormeRexProtocolPath = protocolConfig.Protocol;
                    break;
                case NivoLauncherMeasurementLaunch.NPW:
                    IsLaunchNewProtocolWizard = true;
                    break;
            }
        }

        public NivoLauncherMeasurement GetConfiguration() {
            // Mapping: measure and export gives LaunchSpecified false, so XmlSerializer omits the
            // NPW written to Launch. Launch protocol gives MAA plus the path. The wizard gives NPW
            // with a null Protocol.
            var result = new NivoLauncherMeasurement() {
                Name = Name,
                LaunchSpecified = !IsMeasureAndExport,
                Launch = (!IsLaunchProtocol) ? NivoLauncherMeasurementLaunch.NPW : NivoLauncherMeasurementLaunch.MAA,
                Protocol = (IsLaunchProtocol) ? NormeRexProtocolPath : null,
            };
            return result;
        }

        public Workflow GetWorkflow() {
            // Checked in this order, so the all-false state reports LaunchNPW.
            if(IsMeasureAndExport)
                return Workflow.MeasureAndExport;
            if(IsLaunchProtocol)
                return Workflow.LaunchProtocol;
            return Workflow.LaunchNPW;
        }
        #endregion Configuration

    }
}
