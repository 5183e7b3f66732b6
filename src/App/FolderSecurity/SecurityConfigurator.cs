/*
 * Applies a SecurityConfiguration to the manager folder, with a backup to fall back on. Configure
 * stores the configuration in a field that later steps read, then inside one backup reader resets
 * access on the folder, takes the backup, and then either removes the folder or recreates it and
 * writes the configuration files. On any exception the backup is restored when it holds files, and
 * the exception is rethrown. Whether it succeeds or fails, manager permissions are applied
 * afterwards if the folder still exists.
 */
using ConfigurationFiles = NormeRex.Security.Files;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;

using ConfigurationDataModels = NormeRex.Security.Data.Interfaces;
using ConfigurationGateway = NormeRex.Security.Files.ConfigurationFilesGateway;
using Logging = NormeRex.PlugIns.Logging;

namespace App.FolderSecurity
{
    /// <summary> Creates the Manager Folder structure, creates initial files and restores the previous state in case of failure.</summary>
    internal class SecurityConfigurator
    {
        private readonly FolderPermissionManager folderPermissions;
        private readonly SandboxReaderFactory folderBackupFactory;
        private readonly ConfigurationDataModels.IWinUsers winUsers;
        private readonly ConfigurationDataModels.IWindowsAccounts accounts;
        private readonly Logging.ILog log;
        private readonly IFolder managerFolder;
        private string managerFolderPath => managerFolder.Path;
        /// <summary>
        /// Set only by Configure; the private steps read it, so they must not run before Configure.
        /// </summary>
        private SecurityConfiguration configuration;

        public SecurityConfigurator(
            IConfigurationLocation configurationLocation,
            FolderPermissionManager folderPermissions,
            SandboxReaderFactory folderBackupFactory,
            ConfigurationDataModels.IWinUsers winUsers,
            ConfigurationDataModels.IWindowsAccounts accounts,
            Logging.ILog log)
        {
            if (configurationLocation == null)
            {
                throw new System.ArgumentNullException(nameof(configurationLocation));
            }
            // Read once; managerFolderPath reads its Path on every access.
            this.managerFolder = configurationLocation.ManagerFolder;

            this.folderPermissions = folderPermissions ?? throw new System.ArgumentNullException(nameof(folderPermissions));
            this.folderBackupFactory = folderBackupFactory ?? throw new System.ArgumentNullException(nameof(folderBackupFactory));
            this.winUsers = winUsers ?? throw new System.ArgumentNullException(nameof(winUsers));
            this.accounts = accounts ?? throw new System.ArgumentNullException(nameof(accounts));
            this.log = log ?? throw new System.ArgumentNullException(nameof(log));
        }

        public void Configure(SecurityConfiguration configuration)
        {
            this.configuration = configuration ?? throw new System.ArgumentNullException(nameof(configuration));

            // For example, disabled with no folder does nothing, while disabled with an existing
            // folder goes on and may delete it.
            if (!configuration.Enable && !managerFolder.Exists())
            {
                return;
            }

            // The reader is disposed only after the whole sequence, including the finally step,
            // has finished.
            using (var folderBackup = folderBackupFactory.CreateReader(managerFolder))
            {
                CreateConfigFilesOrRemoveFolderOnFailure(folderBackup);
            }
        }

        private void CreateConfigFilesOrRemoveFolderOnFailure(FolderBackup folderBackup)
        {
            try
            {
                // The access reset runs before the backup, so the backup reads the folder after
                // its access has been reset.
                CleanUp();
                folderBackup.Backup();
                CreateConfigFilesOrRemoveFolder();
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to complete ES configuration. Restoring the configuration from backup.", ex);

                // With no backup files, as on a first setup with no folder, nothing is restored
                // and the rethrow still happens.
                if (folderBackup.HasBackupFiles())
                {
                    folderBackup.Restore();
                }

                throw;
            }
            finally
            {
                // Runs after a restore as well; it is skipped only when the folder is gone, such
                // as after a disable with deletion.
                if (managerFolder.Exists())
                {
                    FinalizeFolderCleanUp();
                }
            }
        }

        private void CreateConfigFilesOrRemoveFolder()
        {
            // Disabling deletes the folder only when DeleteExistingDataOnDisable is set; otherwise
            // it stays as it is.
            if (!configuration.Enable)
            {
                RemoveExistingData();
                return;
            }

            // The existing directory is deleted recursively first, so from here on the backup
            // holds the only copy of the old contents.
            CreateManagerDirectory();
            CreateFilesWriter().Write(configuration);
        }

        private void RemoveExistingData()
        {
            if (configuration.DeleteExistingDataOnDisable)
            {
                RemoveManagerDirectory();
            }
        }

        private ConfigurationFiles.ConfigurationFilesWriter CreateFilesWriter()
        {
            // A new writer is built on each call, over a protected wrapper around managerFolder.
            IProtectedFolder protectedFolder = ProtectedFolder.Create(this.managerFolder);

            ConfigurationGateway filesGateway = new ConfigurationGateway(protectedFolder, log);
            ConfigurationFiles.LogsAccess logsAccess = new ConfigurationFiles.LogsAccess(protectedFolder, log);

            return new ConfigurationFiles.ConfigurationFilesWriter(
                filesGateway, logsAccess, this.winUsers, this.accounts, log);
        }

        private void CreateManagerDirectory()
        {
            RemoveManagerDirectory();
            var managerDirectory = System.IO.Directory.CreateDirectory(managerFolderPath);
        }

        private void RemoveManagerDirectory()
        {
            if (System.IO.Directory.Exists(managerFolderPath))
            {
                System.IO.Directory.Delete(managerFolderPath, recursive: true);
            }
        }

        private void CleanUp()
        {
            folderPermissions.SetCurrentUserOwnership(managerFolderPath);
        }

        private void FinalizeFolderCleanUp()
        {
            folderPermissions.ApplyManagerPermissions(configuration);
        }
    }
}
