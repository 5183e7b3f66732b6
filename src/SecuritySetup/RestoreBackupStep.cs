/*
 * Wizard step that either continues with manual setup or restores the security configuration from
 * a chosen backup file. Browsing sets the file path and awaits validation. Validation reads the
 * backup on a worker thread and turns any failure into an error message instead of an exception. A
 * successfully read configuration is held privately and drives two advice flags, one for local
 * users and one for domain users. On Next, an import with a loaded configuration is pushed into
 * the shared wizard context and enables security. The next step is then chosen from the manual
 * flag, whether the context holds any logs and the review option.
 */
using NormeRex.PlugIns;
using NormeRex.Desktop.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Security.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;

namespace SecuritySetup
{
    internal partial class RestoreBackupStep : ConfigurationStepViewModelBase
    {
        private readonly ConfigurationFilesReader readerField;
        private bool isImportField;
        private string backupFilePathField;
        private bool isBackupValidatedField;
        private bool isBackupValidatingField;
        private bool isBackupValidField;
        private string backupValidationErrorMessageField;
        private bool isReviewEnabledField;
        private bool showRestoreLocalUsersAdviceField;
        private bool showRestoreDomainAdviceField;
        private SecurityConfiguration importedConfigurationField;
        private static readonly string backupFileFilter = "Backup files (*.bak)|*.bak";
        /// <summary>
        /// Starts true, so CanMoveNext allows Next before any backup has been chosen.
        /// </summary>
        private bool isManualField = true;

        public RestoreBackupStep(IDependencyContainer container)
            : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            BrowseBackupFileCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(BrowseBackupFile);

            // Resolved once from the container and reused for every validation run.
            readerField = container.Resolve<ConfigurationFilesReader>();
        }

        private ConfigurationFilesReader Reader
        {
            get { return readerField; }
        }

        public bool IsManual
        {
            get { return isManualField; }
            set { Set(ref isManualField, value); }
        }


        public bool IsImport
        {
            get { return isImportField; }
            set { Set(ref isImportField, value); }
        }

        public string BackupFilePath
        {
            get { return backupFilePathField; }
            private set { Set(ref backupFilePathField, value); }
        }

        public bool IsBackupValidated
        {
            get { return isBackupValidatedField; }
            private set { Set(ref isBackupValidatedField, value); }
        }

        public bool IsBackupValidating
        {
            get { return isBackupValidatingField; }
            private set { Set(ref isBackupValidatingField, value); }
        }

        public bool IsBackupValid
        {
            get { return isBackupValidField; }
            private set { Set(ref isBackupValidField, value); }
        }

        public string BackupValidationErrorMessage
        {
            get { return backupValidationErrorMessageField; }
            private set { Set(ref backupValidationErrorMessageField, value); }
        }

        public bool IsReviewEnabled
        {
            get { return isReviewEnabledField; }
            set { Set(ref isReviewEnabledField, value); }
        }

        public bool ShowRestoreLocalUsersAdvice
        {
            get { return showRestoreLocalUsersAdviceField; }
            private set { Set(ref showRestoreLocalUsersAdviceField, value); }
        }

        public bool ShowRestoreDomainAdvice
        {
            get { return showRestoreDomainAdviceField; }
            private set { Set(ref showRestoreDomainAdviceField, value); }
        }

        public string ImportedConfigurationDomain
        {
            get
            {
                // The type pattern matches only a non-null configuration, so the default branch
                // returns null when nothing has been imported.
                switch (ImportedConfiguration)
                {
                    default:
                        return null;
                    case SecurityConfiguration config:
                        return config.Authentication.DomainName;
                }
            }
        }

        private SecurityConfiguration ImportedConfiguration
        {
            get { return importedConfigurationField; }
            set { importedConfigurationField = value; }
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand BrowseBackupFileCommand { get; }


        /// <summary>
        /// Async void because it runs as a command handler. It awaits validation before refreshing
        /// whether Next is allowed, so the button reflects the new result rather than the previous
        /// one.
        /// </summary>
        private async void BrowseBackupFile()
        {
            IOpenFileDialog dialog = CreateOpenFileDialog();
            // A cancelled dialog returns here and leaves the previous path and validation state
            // unchanged.
            if (!dialog.ShowDialog()) return;

            BackupFilePath = dialog.FileName;
            await ValidateBackupAsync();
            UpdateCanMoveNext();
        }

        private IOpenFileDialog CreateOpenFileDialog()
        {
            IOpenFileDialog dialog = FileDialog.OpenFile();
            // Opens in the folder where backups are written, and the filter lists only .bak files.
            dialog.InitialDirectory = ConfigurationBackup.TargetFolder.Path;
            dialog.Filter = backupFileFilter;
            dialog.Title = "Open Security Backup File";

            return dialog;
        }

        private void ResetRestoreAdvice()
        {
            ShowRestoreLocalUsersAdvice = false;
            ShowRestoreDomainAdvice = false;
        }

        private void UpdateRestoreAdvice()
        {
            ShowRestoreLocalUsersAdvice = IsLocalUserImport();
            ShowRestoreDomainAdvice = IsDomainUserImport();
            // ImportedConfigurationDomain is computed and has no setter, so its change notice has
            // to be raised by hand whenever the imported configuration changes.
            RaisePropertyChanged(nameof(ImportedConfigurationDomain));
        }

        private bool IsLocalUserImport() => IsUserImport(AuthenticationContext.Local);

        private bool IsDomainUserImport() => IsUserImport(AuthenticationContext.Domain);

        private bool IsUserImport(AuthenticationContext context)
        {
            SecurityConfiguration configuration = ImportedConfiguration;
            if (configuration == null)
                return false;

            // The context is a flag set, so a configuration that carries both Local and Domain
            // turns on both advice flags.
            return configuration.Authentication.Context.HasFlag(context);
        }

        private async Task<(SecurityConfiguration configuration, string errorMessage)> DoValidateBackup()
        {
            // Reading the backup runs on the thread pool to keep the UI responsive. TryReadBackup
            // catches every exception, so the awaited task completes instead of faulting.
            return await Task.Run(() => TryReadBackup());
        }

        private (SecurityConfiguration configuration, string errorMessage) TryReadBackup()
        {
            try
            {
                return (configuration: DoDoValidateBackup(), errorMessage: null);
            }
            catch (Exception exception)
            {
                // On failure the configuration is null and the exception text becomes the message
                // shown to the user.
                return (configuration: null, errorMessage: exception.Message);
            }
        }

        private SecurityConfiguration DoDoValidateBackup()
        {
            IFile backupFile = FileSystem.GetFile(BackupFilePath);
            // The sandbox is disposed as soon as Read returns, so the reader must finish all its
            // work inside this block.
            using (var sandbox = ConfigurationBackup.Import(backupFile))
            {
                return Reader.Read(sandbox);
            }
        }

        protected override void OnMoveBack()
        {
            // Going back replaces any imported configuration in the context with the configuration
            // currently held.
            Context.Imported = SecurityConfigHolder.SecurityConfig;
        }

        protected override bool CanMoveNext()
        {
            // Manual mode always permits Next; import mode permits it only once a backup has been
            // read successfully.
            return IsManual || IsBackupValid;
        }

        protected override void DoMoveNext()
        {
            // Both checks are needed, because import may be selected while the backup is still
            // unread or failed to read, which leaves ImportedConfiguration null.
            if (IsImport && ImportedConfiguration != null)
            {
                Context.Imported = ImportedConfiguration;
                Context.ApplyConfigurationSource(WizardStep.Final);
                Context.IsReviewEnabled = IsReviewEnabled;

                // Only the import path turns security on here; the other path only marks the
                // configuration source as Middle.
                Configuration.Enable = true;
            }
            else
            {
                Context.ApplyConfigurationSource(WizardStep.Middle);
            }

            RaiseNavigatingTo(CreateNextStep());
        }

        private IWizardStep CreateNextStep()
        {
            // The checks run in order: manual first, then logs, then review. For example, with
            // IsManual false, no logs and review off, the wizard goes straight to applying the
            // configuration; with review on, it goes to the administrator accounts step.
            if (IsManual)
                return StepFactory.Create<AdministratorAccountsStep>();

            if (Context.HasAnyLogs())
                return StepFactory.Create<RestoreLogsStep>();

            return IsReviewEnabled ? StepFactory.Create<AdministratorAccountsStep>()
                                   : StepFactory.Create<ApplyConfigurationStepViewModel>();
        }
    }
}
