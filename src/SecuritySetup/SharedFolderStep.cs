/*
 * Wizard step that sets where shared data lives: either the per-user default folder or a custom
 * path, which can be protected and reached with custom credentials. Init copies the stored
 * data-folder configuration into bound properties. Every setter re-runs credential validation and
 * the Next check, so the page follows the current mix of choices. Credentials are validated only
 * when a custom folder, protection and custom credentials are all selected, and SaveStepSettings
 * uses the same three-way condition to decide what it writes. A dialog can test folder access with
 * the current credentials and copy its results back into the step.
 */
using System;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using NormeRex.Security.Data.Helpers;

namespace SecuritySetup
{
    class SharedFolderStep : ConfigurationStepViewModelBase
    {
        public SharedFolderStep(IDependencyContainer container) : base(container)
        {
            Init();

            TestAccessCommand = new RelayCommand(TestAccess, CanTestAccess);

            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;

            AddValidationRules();

            // Edits made inside the credentials view model re-run validation through
            // OnCredentialsChanged.
            Credentials.CredentialsChanged += OnCredentialsChanged;
        }

        public bool UseDefaultUsersFolder
        {
            get => useDefaultUsersFolder;
            set
            {
                Set(ref useDefaultUsersFolder, value);

                ValidateCredentials();
                UpdateCanMoveNext();
            }
        }

        public string SharedFolder
        {
            get => sharedFolder;
            set
            {
                Set(ref sharedFolder, value);

                // IsNetworkSharedFolder is derived from the path, so its notification is raised
                // here too.
                RaisePropertyChanged(() => IsNetworkSharedFolder);

                UpdateCanMoveNext();
            }
        }

        public bool IsSecureFileProtection
        {
            get => isSecureFileProtection;
            set
            {
                Set(ref isSecureFileProtection, value);

                RaisePropertyChanged(() => IsNetworkSharedFolder);

                ValidateCredentials();
                UpdateCanMoveNext();
            }
        }

        /// <summary>
        /// True only for a UNC path with protection on. For example, \\server\share with protection
        /// gives true, and C:\Data gives false.
        /// </summary>
        public bool IsNetworkSharedFolder => sharedFolder.StartsWith(@"\\") && isSecureFileProtection;

        public bool IsDefaultUsersFolderAllowed
        {
            get => isDefaultUsersFolderAllowed;
            set { isDefaultUsersFolderAllowed = value; }
        }

        public bool IsCustomCredentials
        {
            get => isCustomCredentials;
            set
            {
                Set(ref isCustomCredentials, value);

                ValidateCredentials();
                UpdateCanMoveNext();
            }
        }

        public CredentialsViewModel Credentials => credentials;

        public RelayCommand TestAccessCommand { get; }

        bool CanTestAccess()
        {
            // Testing is offered only for a custom folder whose entry in the indexer for
            // SharedFolder is null. With the default folder it is always off.
            if (!UseDefaultUsersFolder)
                return this["SharedFolder"] == null;

            return false;
        }

        void TestAccess()
        {
            var dlg = Container.Resolve<FolderImpersonationDialog>();
            dlg.FolderPath = SharedFolder;
            dlg.ImpersonationSettings = Credentials.GetCurrent();
            
            // A null dialog result counts as cancel. Only on confirmation are the path and
            // impersonation settings, possibly edited, copied back.
            if (dlg.ShowDialog(FindMainWindow()) ?? false)
            {
                SharedFolder = dlg.FolderPath;

                Credentials.Import(dlg.ImpersonationSettings);
            }
        }

        void Init()
        {
            // The per-user default folder is offered only with Windows authentication. It is
            // pre-selected only when the stored folder is also the user default.
            IsDefaultUsersFolderAllowed = Configuration.Authentication.Method == AuthenticationMethod.Windows;
            UseDefaultUsersFolder = IsDefaultUsersFolderAllowed && Configuration.DataFolder.IsUserDefault();

            SharedFolder = GetSharedFolderPath();
            IsSecureFileProtection = Configuration.DataFolder.IsProtected;

            IsCustomCredentials = Configuration.DataFolder.UseCustomCredentials;

            Credentials.Username = Configuration.DataFolder.Username;
            Credentials.Password = Configuration.DataFolder.Password;
            // Domain falls back to "." through StringHelpers.GetValueOrDefault.
            Credentials.Domain = StringHelpers.GetValueOrDefault(Configuration.DataFolder.Domain, ".");
            Credentials.SelectedLogonType = Configuration.DataFolder.LogonType;
        }

        string GetSharedFolderPath()
        {
            var path = Configuration.DataFolder.Path;

            // When the stored path is the user default, or Str.E holds for it, the field shows
            // SecurityPaths.DefaultSharedAssayDataFolder instead.
            return !Str.E(path) && !Configuration.DataFolder.IsUserDefault() ? path : SecurityPaths.DefaultSharedAssayDataFolder;
        }

        void OnCredentialsChanged()
        {
            ValidateCredentials();
        }

        void ValidateCredentials()
        {
            // Example: a custom folder with protection on and custom credentials on turns
            // credential validation on, and switching off any one of the three turns it off.
            Credentials.IsValidationEnabled = !UseDefaultUsersFolder && IsSecureFileProtection && IsCustomCredentials;
            Credentials.Validate();

            // Notifies bindings of Credentials, which is the property whose rule reads
            // Credentials.HasErrors.
            RaisePropertyChanged(() => Credentials);
        }

        void AddValidationRules()
        {
            AddRule(() => SharedFolder, new ValidationRule(() => SharedFolderIsValid(), () => "Please provide a valid path to the shared folder"));
            // The credentials rule reuses the view model's own error text as its message.
            AddRule(() => Credentials, new ValidationRule(() => !Credentials.HasErrors, () => Credentials.Error));
        }

        bool SharedFolderIsValid()
        {
            var error = string.Empty;

            // The error text from TryValidate is thrown away, and the rule shows a fixed message
            // instead. With the default folder the path is not checked.
            return !UseDefaultUsersFolder
                ? !string.IsNullOrWhiteSpace(SharedFolder) && NormeRex.Paths.TryValidate(SharedFolder, false, true, out error)
                : true;
        }

        protected override bool CanMoveNext()
        {
            return !HasErrors;
        }

        protected override void DoMoveNext()
        {
            SaveStepSettings();

            RaiseNavigatingTo(NextStep);
        }

        void SaveStepSettings()
        {
            // The default folder is stored as the "<UserDefault>" marker rather than as a path.
            Configuration.DataFolder.Path = !UseDefaultUsersFolder ? SharedFolder : "<UserDefault>";
            Configuration.DataFolder.IsProtected = !UseDefaultUsersFolder && IsSecureFileProtection;

            // Example: when UseDefaultUsersFolder is true, the folder is saved unprotected, the
            // credentials are cleared to empty strings, and LogonType is reset to Interactive.
            bool useCredentials = !UseDefaultUsersFolder && IsSecureFileProtection && IsCustomCredentials;

            Configuration.DataFolder.UseCustomCredentials = useCredentials;

            Configuration.DataFolder.Username = useCredentials ? Credentials.Username : "";
            Configuration.DataFolder.Password = useCredentials ? Credentials.Password : "";
            Configuration.DataFolder.Domain = useCredentials ? Credentials.Domain : "";
            Configuration.DataFolder.LogonType = useCredentials ? Credentials.SelectedLogonType : LogonType.Interactive;
        }

        IWizardStep NextStep
        {
            get
            {
                // MAD authentication goes on to UserGroupStep, and any other method goes to
                // ImportFolderStep.
                return Configuration.Authentication.Method != AuthenticationMethod.MAD ? StepFactory.Create<ImportFolderStep>() : StepFactory.Create<UserGroupStep>();
            }
        }

        #region Fields

        bool useDefaultUsersFolder;
        string sharedFolder;
        bool isSecureFileProtection;
        bool isDefaultUsersFolderAllowed;
        bool isCustomCredentials;
        readonly CredentialsViewModel credentials = new CredentialsViewModel();

        #endregion
    }
}
