/*
 * Runs the final step of the security setup wizard: it backs up any existing configuration, then
 * applies the new one, and reports progress and errors to the view. The constructor records
 * whether other desktop client processes are running in this session, whether a current
 * configuration exists, and a summary of the pending operations. ApplyConfiguration checks for
 * running clients again. It then runs the backup, the optional import of extended settings and log
 * data, and Configure on a worker thread. IsActionInProgress and ApplyConfigSuccess together
 * decide HasPendingConfiguration, which sets the Finish and Back buttons. Finish can start the
 * explorer app, then closes the wizard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Constants;
using NormeRex.Desktop.Security.Configuration;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;
using NormeRex.Security.Common.Exceptions;
using NormeRex.Security.Files;

namespace SecuritySetup
{
    internal class ApplyConfigurationStepViewModel : ConfigurationStepViewModelBase
    {
        private readonly INormeRexDesktopLocations _normeRexDesktopLocations;
        private readonly ConfigurationExporter _exporter;
        private readonly Configurator _configurator;
        private readonly string[] _operations;
        private bool _isActionInProgress;
        private bool _applyConfigSuccess;
        private bool _launchExplorerOnFinish = true;
        private string _error;
        private bool _safeToApplyConfig;
        private string _fixAdvice;
        private readonly bool _hasCurrentConfiguration;
        private readonly string _backupDescription;
        private readonly RelayCommand _applyConfigurationCommand;

        public ApplyConfigurationStepViewModel(IDependencyContainer container)
            : base(container)
        {
            // ReSharper disable PossibleNullReferenceException

            _normeRexDesktopLocations = Container.Resolve<INormeRexDesktopLocations>();
            _exporter = Container.Resolve<ConfigurationExporter>();
            _configurator = Container.Resolve<Configurator>();

            IsFinishButtonAvailable = false;
            IsBackButtonAvailable = true;
            FinishCommand = new RelayCommand(Finish, false);
            _applyConfigurationCommand = new RelayCommand(ApplyConfiguration, false);
            // Evaluated here so the view can show a warning before the user clicks.
            // ApplyConfiguration evaluates it again, because clients may open or close in the
            // meantime.
            SafeToApplyConfig = IsSafeToApplyConfiguration();
            // Read once. BackupAndApplyConfiguration uses it to decide whether an export and
            // backup happen at all.
            _hasCurrentConfiguration = Exporter.HasConfigurationFolder;
            _backupDescription = BuildBackupDescription();

            _operations = Container.Resolve<SecuritySummaryBuilder>()
                .GetSummaryLines(Configuration);

            // ReSharper restore PossibleNullReferenceException
        }

        #region Private Properties

        private INormeRexDesktopLocations NormeRexDesktopLocations => _normeRexDesktopLocations;

        private ConfigurationExporter Exporter => _exporter;

        private Configurator Configurator => _configurator;

        #endregion

        public IEnumerable<string> Operations => _operations;

        public bool IsActionInProgress
        {
            get => _isActionInProgress;
            set
            {
                Set(ref _isActionInProgress, value);
                // HasPendingConfiguration is computed, so its change has to be announced here.
                // ApplyConfigSuccess is set before IsActionInProgress returns to false, so this
                // notification also covers that change.
                RaisePropertyChanged(nameof(HasPendingConfiguration));
            }
        }

        public bool ApplyConfigSuccess
        {
            get => _applyConfigSuccess;
            set => Set(ref _applyConfigSuccess, value);
        }

        public bool LaunchExplorerOnFinish
        {
            get => _launchExplorerOnFinish;
            set => Set(ref _launchExplorerOnFinish, value);
        }

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                RaisePropertyChanged(() => Error);
            }
        }

        /// <summary>
        /// Before applying, both flags are false, so this gives true. While running, it gives
        /// false. After success, it gives false. After a failure, ApplyConfigSuccess stays false,
        /// so it returns to true.
        /// </summary>
        public bool HasPendingConfiguration => !ApplyConfigSuccess && (!IsActionInProgress);

        public bool SafeToApplyConfig
        {
            get => _safeToApplyConfig;
            private set => Set(ref _safeToApplyConfig, value);
        }

        public string FixAdvice
        {
            get => _fixAdvice;
            set => Set(ref _fixAdvice, value);
        }

        public bool HasCurrentConfiguration => _hasCurrentConfiguration;

        public string BackupDescription => _backupDescription;

        public RelayCommand ApplyConfigurationCommand => _applyConfigurationCommand;

        #region Private Methods

        private string BuildBackupDescription()
        {
            var name = ConfigurationBackup.TargetFolder.Path;
            var description = $"The existing ES configuration including logging data will be backed up to:\r\n{name}";

            return description;
        }

        private async void ApplyConfiguration()
        {
            // Clears messages from an earlier failed attempt so that a retry starts clean.
            Error = FixAdvice = null;

            SafeToApplyConfig = CloseApplicationIfProcessRunning();

            // When clients are still running, the user has been warned and nothing is changed. The
            // progress flag is never set in that case.
            if (!SafeToApplyConfig) return;

            IsActionInProgress = true;

            await CreateConfigFolder();

            IsActionInProgress = false;
            // After success, this enables Finish and hides Back. After a failure, the reverse
            // happens, so the user can go back or retry.
            IsFinishButtonAvailable = !HasPendingConfiguration;
            IsBackButtonAvailable = HasPendingConfiguration;
        }

        /// <summary>
        /// An exception thrown on the worker thread is rethrown at the await and caught here.
        /// ApplyConfigSuccess then stays false. FixAdvice gets a value only for a
        /// SecurityConfigurationException; otherwise it becomes null.
        /// </summary>
        private async Task CreateConfigFolder()
        {
            try
            {
                // Runs the file work off the UI thread. The code after the await continues on the
                // caller's context.
                await Task.Run(BackupAndApplyConfiguration);

                ApplyConfigSuccess = true;
            }
            catch (Exception exception)
            {
                Log.Error("Failed to apply new Enhanced Security settings.", exception);
                Error = "Failed to apply changes: " + exception.Message;
                FixAdvice = (exception as SecurityConfigurationException)?.FixAdvice;
            }
        }

        /// <summary>
        /// The backup must come before Configure, because Configure writes the new configuration.
        /// The exported folder is disposed once the backup has been created from it.
        /// </summary>
        private void BackupAndApplyConfiguration()
        {
            if (HasCurrentConfiguration)
            {
                using (var folder = Exporter.Export())
                {
                    // Must run inside the using block, because it reads the exported folder. It
                    // also changes Configuration before Configure applies it.
                    ImportAdditionalData(folder);

                    var _ = ConfigurationBackup.Create(folder);
                }
            }

            Configurator.Configure(Configuration);
        }

        private void ImportAdditionalData(IFolder folder)
        {
            // The exported configuration is read at most once, and only when at least one source
            // is WizardStep.Middle. Example: if only LogsSource is Middle, only the log data is
            // copied into the new configuration.
            if (Context.ConfigurationSource == WizardStep.Middle || Context.LogsSource == WizardStep.Middle)
            {
                var config = ConfigurationReader.Read(folder);

                if (Context.ConfigurationSource == WizardStep.Middle)
                {
                    config.Extended.CopyTo(Configuration.Extended);
                }

                if (Context.LogsSource == WizardStep.Middle)
                {
                    config.Logs.CopyDataTo(Configuration.Logs);
                }
            }
        }

        private bool IsSafeToApplyConfiguration() => !IsDesktopClientRunning();

        /// <summary>
        /// Returns true without showing a dialog when no clients are running. Otherwise it shows
        /// the warning and returns false, which the caller stores in SafeToApplyConfig.
        /// </summary>
        private bool CloseApplicationIfProcessRunning()
        {
            if (IsSafeToApplyConfiguration()) return true;

            var _ = MessageBoxManager.Show(
                "Please close any open NormeRex Desktop windows before applying changes.",
                "Enhanced Security Configuration Updated",
                MessageBoxButton.OK,
                MessageBoxImage.Warning,
                null,
                CallbacksHolder.Callbacks);

            return false;
        }

        private bool IsDesktopClientRunning()
        {
            var desktop = Process.GetCurrentProcess();
            // Only processes in this process's session count, and this process itself is excluded.
            // Example: one client in the same session and one in another session gives true.
            var otherProcesses = GetProcessesListToClose().Where(p => p.SessionId == desktop.SessionId && p.Id != desktop.Id );

            return otherProcesses.Any();
        }

        /// <summary>
        /// Each configured app name is looked up by process name and the results are flattened. The
        /// sequence is lazy, so IsDesktopClientRunning's Any stops at the first match.
        /// </summary>
        private IEnumerable<Process> GetProcessesListToClose() => 
            Applications.DesktopClientsAppNames.SelectMany(Process.GetProcessesByName);

        #endregion

        private void Finish()
        {
            if (LaunchExplorerOnFinish) LaunchNormeRexDesktopExplorer();

            // Closes the wizard even if the launch failed, because launch errors are handled
            // inside LaunchNormeRexDesktopExplorer.
            RaiseClosing(true);
        }

        private void LaunchNormeRexDesktopExplorer()
        {
            try
            {
                // Starts explorer.exe with the app path as its argument, rather than starting the
                // app path directly.
                var _ = Process.Start("explorer.exe", NormeRexDesktopLocations.ExplorerAppPath);
            }
            catch (Exception exception)
            {
                Log.Error("Failed to launch NormeRex Desktop Explorer application. Unexpected exception occurred.",
                    exception);

                var _ = PopupNotificationService.Show("Failed to launch NormeRex Desktop Explorer.", "NormeRex",
                    NotificationType.Error, NotificationOptionsHolder.NotificationOptions);
            }
        }
    }
}
