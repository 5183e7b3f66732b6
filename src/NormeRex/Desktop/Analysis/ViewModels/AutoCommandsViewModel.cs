/*
 * Edits the automatic-command AnalysisLaunchParameters of a package opened as a protocol, using
 * two gateway slots: the active slot while enabled and a backup slot while disabled. Init reads
 * the active slot first, then the backup, then defaults. It marks the feature enabled when GetRaw
 * returns any entries. Toggling IsEnabled moves the parameters between slots. Both setters skip
 * gateway writes while the editor reports an error.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class AutoCommandsViewModel : ObservableObject
    {
        private readonly IAutoCommandsGateway _autoCommandsGateway;
        private readonly IAssayPackageContent _package;
        private bool _isEnabled;
        private AnalysisLaunchParameters _analysisLaunchParameters;
        private string _analysisLaunchParametersEditorError;

        public AutoCommandsViewModel(IDependencyContainer container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            _autoCommandsGateway = container.Resolve<IAutoCommandsGateway>();
            _package = container.Resolve<IAssayPackageContent>();

            // Init writes the backing fields directly, bypassing the setters, so loading causes no
            // gateway writes. When the package is not opened as a protocol, the parameters stay
            // null and IsEnabled stays false.
            Init();
        }

        private IAutoCommandsGateway AutoCommandsGateway => _autoCommandsGateway;
        private IAssayPackageContent Package => _package;

        public bool IsAvailable => Package.IsOpenedAsProtocol;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                Set(ref _isEnabled, value);

                // With a non-empty editor error the new toggle value is kept locally, but the
                // gateway slots are left untouched.
                if (!string.IsNullOrEmpty(AnalysisLaunchParametersEditorError))
                    return;

                OnAutoCommandsEnablementChange(value);
            }
        }

        public AnalysisLaunchParameters AnalysisLaunchParameters
        {
            get => _analysisLaunchParameters;
            set
            {
                Set(ref _analysisLaunchParameters, value);

                if (!string.IsNullOrEmpty(AnalysisLaunchParametersEditorError))
                    return;

                // Edits go to whichever slot matches IsEnabled, so edits made while disabled are
                // kept in the backup for when the feature is enabled again.
                if (IsEnabled)
                    AutoCommandsGateway.Set(value);
                else
                    AutoCommandsGateway.SetBackup(value);
            }
        }

        public string AnalysisLaunchParametersEditorError
        {
            get => _analysisLaunchParametersEditorError;
            set => Set(ref _analysisLaunchParametersEditorError, value);
        }

        private void Init()
        {
            if (!IsAvailable)
                return;

            _analysisLaunchParameters = AutoCommandsGateway.Get() ??
                                        AutoCommandsGateway.GetBackup() ??
                                        new AnalysisLaunchParameters();
            
            if (AutoCommandsGateway.GetRaw().Any())
                _isEnabled = true;
        }

        private void OnAutoCommandsEnablementChange(bool isEnabled)
        {
            // Enabling writes the current parameters to the active slot. Disabling writes them to
            // the backup and empty defaults to the active slot.
            if (isEnabled)
            {
                AutoCommandsGateway.Set(AnalysisLaunchParameters);

                // clear backup
                AutoCommandsGateway.SetBackup(new AnalysisLaunchParameters());
            }
            else
            {
                // save settings to be restored when user re-enables
                AutoCommandsGateway.SetBackup(AnalysisLaunchParameters);

                AutoCommandsGateway.Set(new AnalysisLaunchParameters());
            }
        }
    }
}
