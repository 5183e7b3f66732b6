/*
 * Points the assay data store at the folder chosen in a security configuration and, for a shared
 * folder, prepares that folder. ApplyConfiguration stores the configuration, and every later step
 * reads the folder settings through it. A user-default folder only marks the data root as not
 * configured. Any other folder goes down one of three setup paths, picked by whether the folder is
 * protected and has custom credentials. A setup failure is logged and rethrown as an
 * ArgumentException whose message depends on the same folder flags.
 */
using System;
using System.IO;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    internal class AssayDataFolderConfigurator
    {
        private readonly IAssayData assayData;
        private readonly FolderPermissionManager folderPermissions;
        private readonly IImpersonation impersonation;
        private readonly ILog log;
        /// <summary>
        /// Null until ApplyConfiguration assigns it, so the private setup steps must only run after
        /// that assignment.
        /// </summary>
        private SecurityConfiguration configuration;

        public AssayDataFolderConfigurator(IAssayData assayData,
            FolderPermissionManager folderPermissions,
            IImpersonation impersonation,
            ILog log)
        {
            this.assayData = assayData ?? throw new ArgumentNullException(nameof(assayData));
            this.folderPermissions = folderPermissions ?? throw new ArgumentNullException(nameof(folderPermissions));
            this.impersonation = impersonation ?? throw new ArgumentNullException(nameof(impersonation));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IAssayData AssayData => assayData;

        private FolderPermissionManager FolderPermissions => folderPermissions;

        private IImpersonation Impersonation => impersonation;

        private ILog Log => log;

        private SecurityConfiguration Configuration
        {
            get => configuration;
            set => configuration = value;
        }

        /// <summary>
        /// Reads the folder through the stored configuration, so it changes each time
        /// ApplyConfiguration is called with a new configuration.
        /// </summary>
        private AssayDataFolder AssayDataFolder => Configuration?.DataFolder;

        public void ApplyConfiguration(SecurityConfiguration configuration)
        {
            // Stored before any branching so that InitSharedFolder and its helpers, including the
            // error handler, all see this configuration.
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));

            // A user-default folder needs no preparation, so this branch just clears the
            // configured flag and touches nothing on disk.
            if (AssayDataFolder.IsUserDefault())
                AssayData.IsDataRootConfigured = false;
            else
                InitSharedFolder();
        }

        private void InitSharedFolder()
        {
            Log.Debug(nameof(AssayDataFolderConfigurator) + "." + nameof(InitSharedFolder) + "()");
            try
            {
                SetupAssayDataFolder();
            }
            catch (Exception ex)
            {
                // Logs the impersonation account from the configuration, even when the setup path
                // that failed ran without impersonating.
                Log.Error("Failed to initialize " + AssayDataFolder.Path + " using " +
                          Configuration.GetDataFolderImpersonationAccount().UserName + " account.", ex);

                // The checks run in order, so an unprotected folder always gets this message
                // whatever its credential settings are.
                if (!AssayDataFolder.IsProtected)
                    throw new ArgumentException(
                        "Failed to initialize Assay Data Folder at " + AssayDataFolder.Path +
                        ". Please select a different shared folder location or specify custom credentials for write access.",
                        ex);

                // Reached only for protected folders, and this check reads UseCustomCredentials,
                // not the HasCustomCredentials flag that chose the setup path.
                if (AssayDataFolder.UseCustomCredentials)
                    throw new ArgumentException(
                        "Failed to initialize Assay Data Folder at " + AssayDataFolder.Path +
                        ". Please select a different shared folder location or review your custom credentials.",
                        ex);

                // Covers a protected folder without custom credentials.
                throw new ArgumentException(
                    "It is not possible to apply Secure File Protection on files stored at " + AssayDataFolder.Path +
                    ". Please remove this option, select a different shared folder location, or specify custom credentials for write access.",
                    ex);
            }
        }

        private void SetupAssayDataFolder()
        {
            // Protected with credentials impersonates and only sets the data root; protected
            // without credentials also creates the folder and sets permissions; unprotected only
            // sets the data root.
            if (AssayDataFolder.IsProtected)
            {
                if (AssayDataFolder.HasCustomCredentials)
                    ImpersonateAndSetupProtectedAssayDataFolder();
                else
                    SetupProtectedAssayDataFolder();
            }
            else
                SetupAssayDataFolderLocation();
        }

        private void ImpersonateAndSetupProtectedAssayDataFolder()
        {
            // InitDataRoot runs inside the impersonated account, and this path neither creates the
            // folder nor applies permissions.
            Impersonation.Impersonate(AssayDataFolder.CreateImpersonationAccount(),
                SetupAssayDataFolderLocation);
        }

        private void SetupProtectedAssayDataFolder()
        {
            // Creates the folder and takes ownership first, so the folder exists before the data
            // root is pointed at it.
            CreateAssayDataFolder();
            SetupAssayDataFolderLocation();
            // Permissions are applied last, after the data root has been set up at the path.
            FolderPermissions.ApplyDataFolderPermissions(Configuration);
        }

        private void CreateAssayDataFolder()
        {
            // CreateDirectory does nothing if the folder already exists, so setup can run again on
            // an existing folder.
            Directory.CreateDirectory(AssayDataFolder.Path);
            FolderPermissions.SetCurrentUserOwnership(AssayDataFolder.Path);
        }

        private void SetupAssayDataFolderLocation()
        {
            AssayData.InitDataRoot(AssayDataFolder.Path);
        }
    }
}
