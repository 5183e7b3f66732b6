using System;
using System.IO;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.Security;
using NormeRex.Macro;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Represents last step of the protocol generation wizard to review generated data.
    /// </summary>
    internal class ProtocolSummaryStep : ImportWizardStepBase
    {
        private readonly string _dataSource;
        private readonly string _dataDescription;
        private readonly string _layoutDimensions;
        private readonly bool _numericalMatrixNumberExceedsLimit;
        private readonly bool _fieldMatrixNumberExceedsLimit;
        private readonly bool _hasFolderPollIntegration;
        private readonly System.Collections.Generic.IEnumerable<string> _folderPollIntegrationActions;
        private readonly bool _isProFeatureAvailable;
        private readonly NormeRex.Data.SupportedMeasurements _measurements;

        private bool _shouldLaunchProtocol;
        private bool _isShouldLaunchProtocolAvailable;

        /// <summary>
        /// Represents a viewmodel for the <see cref="ProtocolSummaryStep"/>.
        /// </summary>
        public ProtocolSummaryStep(IDependencyContainer container)
            : base(container)
        {
            // A disposed container leaves every summary field at its default, including null
            // strings and false flags.
            if (IsContainerDisposed)
                return;

            _measurements = Context.Measurements;
            _dataSource = GetDataSourceDescription();

            _dataDescription = Context.Builder.Description;

            _layoutDimensions = $"{Context.Builder.Layout.Width} x {Context.Builder.Layout.Height}";
            // Both limit flags are computed once when the step is built. They do not update if the
            // builder's matrices change later.
            _numericalMatrixNumberExceedsLimit = Context.IsNumericalMatrixLimitExceeded();
            _fieldMatrixNumberExceedsLimit = Context.IsFieldMatrixLimitExceeded();

            _isProFeatureAvailable = LicenseValidator.HasFeature(NormeRex.PlugIns.Licensing.Features.Pro);
            IsShouldLaunchProtocolAvailable = IsProFeatureAvailable;
            DisableLaunchWhenApprovalRequired();

            UpgradeLicenseCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExecuteDisplayUpgradePage, CanExecuteDisplayUpgradePage);
            ShowMeasurementsHelpCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExecuteShowMeasurementsHelp);
            FinishCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExecuteCreateProtocol);

            IsBackButtonAvailable = true;
            IsFinishButtonAvailable = true;
            IsCancelButtonAvailable = false;

            // True when FolderPollIntegrationStep left its folder poll configuration in the context.
            _hasFolderPollIntegration = Context.ExternalConfigurationSource != null;
            // The actions the folder poll launch performs; none when no folder polling was configured.
            _folderPollIntegrationActions = Context.ExternalConfigurationSource?.GetActionsDescriptions() ?? new string[0];
        }

        /// <summary>
        /// Gets Measurements
        /// </summary>
        private NormeRex.Data.SupportedMeasurements Measurements
        {
            get => _measurements;
        }

        /// <summary>
        /// Gets Protocol's Name.
        /// </summary>
        public string ProtocolName
        {
            get => Context.Builder.Name;
        }

        /// <summary>
        /// Gets DataSource
        /// </summary>
        public string DataSource
        {
            get => _dataSource;
        }

        /// <summary>
        /// Gets NumberOfMatrices
        /// </summary>
        public int NumberOfMatrices
        {
            get => Context.Builder.Measurements.Length;
        }

        /// <summary>
        /// Gets NumberOfFieldMatrices
        /// </summary>
        public int NumberOfFieldMatrices
        {
            // A null FieldDataMatrices counts as zero, so the field limit check never throws on an
            // import without field data.
            get => Context.Builder.FieldDataMatrices?.Length ?? 0;
        }

        /// <summary>
        /// Gets DataDescription
        /// </summary>
        public string DataDescription
        {
            get => _dataDescription;
        }
        /// <summary>
        /// Gets LayoutDimensions.
        /// </summary>
        public string LayoutDimensions
        {
            get => _layoutDimensions;
        }

        /// <summary>
        /// Gets Indicator about number of numerical matrices been exceeds the limit.
        /// </summary>
        public bool NumericalMatrixNumberExceedsLimit
        {
            get => _numericalMatrixNumberExceedsLimit;
        }

        /// <summary>
        /// Gets Indicator about number of field matrices been exceeds the limit.
        /// </summary>
        public bool FieldMatrixNumberExceedsLimit
        {
            get => _fieldMatrixNumberExceedsLimit;
        }

        /// <summary>
        /// Indicates that Folder Poll integration was configured.
        /// </summary>
        public bool HasFolderPollIntegration
        {
            get => _hasFolderPollIntegration;
        }

        /// <summary>
        /// Returns user friendly Folder Poll triggers to show to user in summary.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> FolderPollIntegrationActions
        {
            get => _folderPollIntegrationActions;
        }

        /// <summary>
        /// Indicator that protocol could be opened after create. 
        /// </summary>
        public bool IsProFeatureAvailable
        {
            get => _isProFeatureAvailable;
        }

        /// <summary>
        /// Indicator that protocol should be opened after create. 
        /// </summary>
        public bool ShouldLaunchProtocol
        {
            get => _shouldLaunchProtocol;
            set
            {
                // This skips the change notification when the value is unchanged, so bindings are
                // not refreshed for no reason.
                if (_shouldLaunchProtocol != value)
                {
                    _shouldLaunchProtocol = value;
                    RaisePropertyChanged(() => ShouldLaunchProtocol);
                }
            }
        }

        public bool IsShouldLaunchProtocolAvailable
        {
            get => _isShouldLaunchProtocolAvailable;
            private set
            {
                // Unlike ShouldLaunchProtocol, this raises the change notification on every
                // assignment, even when the value is the same.
                _isShouldLaunchProtocolAvailable = value;
                RaisePropertyChanged(() => IsShouldLaunchProtocolAvailable);
            }
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand UpgradeLicenseCommand { get; }
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ShowMeasurementsHelpCommand { get; }


        private void ExecuteShowMeasurementsHelp()
        {
            ContextHelp.ShowTopic("1002", MainWindow?.Self);
        }

        private void ExecuteDisplayUpgradePage()
        {
            LicenseValidator.DisplayUpdateLicensePage();
        }

        /// <summary>
        /// Disables launching the protocol after creation when protocol approval for launch is required.
        /// </summary>
        private void DisableLaunchWhenApprovalRequired()
        {
            // Launching is disabled only when electronic signatures are in use and the
            // approval-for-launch operation check passes. Otherwise the current launch settings
            // are kept.
            if (!EnhancedSecurity.UseElectronicSignatures
                || !EnhancedSecurity.CanPerformOperation(Operations.ProtocolApprovalForLaunch, true, false))
                return;

            // The availability flag is cleared first, then ShouldLaunchProtocol is set to the same
            // false value.
            ShouldLaunchProtocol = IsShouldLaunchProtocolAvailable = false;
        }

        private string GetDataSourceDescription()
        {
            // Having no import method means the data was entered by hand, regardless of the file
            // selection.
            if (!Context.ImportMethodUsed.HasValue)
                return "Manual input";

            if (!Context.FileSelection.IsSingle)
                return $"Multiple files ({Context.ImportMethodUsed})";

            return $"Single file ({Context.ImportMethodUsed})";
        }

        /// <summary>
        /// Creates the protocol file and completes the Folder Poll integration setup.
        /// </summary>
        private async void ExecuteCreateProtocol()
        {
            // The user's choice is copied into the context before saving, so it is stored even if
            // creation fails.
            Context.ShouldLaunchProtocol = ShouldLaunchProtocol;

            try
            {
                // These steps run in order: container type sync, sample type reset, then settings
                // save. All of this happens before the protocol path is generated and the file is
                // written.
                Context.SyncContainerType();
                Context.ResetSampleTypeDefaults();
                Context.SaveSettings();

                // Generate proper file name
                string protocolPath = Context.GenerateUniqueProtocolPath(AssayData.ProtocolsFolderPath, null, null);

                string protocolFilePath = Context.CreateProtocolFile(protocolPath, AssayData, Container.Resolve<NormeRex.PlugIns.Macro.IHasCreationDate>());

                // The audit entry is written only after CreateProtocolFile returns, so a failed
                // save leaves no "created" record.
                EnhancedSecurity.AddAuditTrailEntryOperation(Operations.NewProtocol, "New protocol file created: " + protocolFilePath);

                PopupNotificationService.Show($"{Path.GetFileNameWithoutExtension(protocolFilePath)} has been saved to the Protocols folder", "Protocol Created",
                NormeRex.PlugIns.Notifications.NotificationType.Success, null);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to create a protocol file.", ex);
                MessageBoxManager.Show("Unable to create a protocol with the given configuration. Please see detailed information in a log file.", MainWindow.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, null, null);
                // After a creation failure the wizard stays open, and the polling plugin is never
                // configured.
                return;
            }
            finally
            {
                // This runs on every outcome, including the early return, so the progress
                // indicator is always cleared.
                GC.Collect();
                IsRequestedProgress = false;
            }

            try
            {
                // Progress is shown again for the asynchronous plugin configuration. The protocol
                // file already exists at this point, so a failure here leaves the saved protocol
                // in place.
                IsRequestedProgress = true;
                await Context.ConfigureImportPluginAsync();
            }
            catch (Exception ex)
            {
                PopupNotificationService.Show(ex.Message, "Folder Poll Integration error",
                  NormeRex.PlugIns.Notifications.NotificationType.Error, null);
                // If folder poll setup fails, the wizard does not close, even though the protocol
                // was already created.
                return;
            }
            finally
            {
                IsRequestedProgress = false;
            }

            // The wizard closes only when both protocol creation and plugin configuration succeed.
            RaiseClosing(true);
        }

        private bool CanExecuteDisplayUpgradePage()
        {
            // The upgrade command's availability follows the cached license check made when the
            // step was built.
            return IsProFeatureAvailable;
        }
    }
}
