/*
 * Reads a security configuration from a folder. Read wraps the folder as a protected folder and
 * feeds a configuration builder from a backup-based source over it. When that protected folder
 * exists, migrations run for the version the builder reports, and only then does the builder
 * produce the final configuration. Read is the only public entry point; the private methods form
 * its pipeline in that order.
 */
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Files;
using NormeRex.Security.Migration;
using System;

namespace NormeRex.Desktop.Security.Configuration
{
    public class ConfigurationFilesReader
    {
        private readonly IWinUsers _winUsers;
        private readonly ILog _log;

        public ConfigurationFilesReader(IWinUsers winUsers, ILog log)
        {
            _winUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IWinUsers WinUsers => _winUsers;
        private ILog Log => _log;

        public SecurityConfiguration Read(IFolder folder)
        {
            IProtectedFolder protectedFolder = ProtectedFolder.Create(folder);

            // Build is reached only after CreateConfigurationBuilder has finished any migration
            // for this folder.
            return CreateConfigurationBuilder(protectedFolder).Build(true);
        }

        private SecurityConfigurationBuilder CreateConfigurationBuilder(IProtectedFolder protectedFolder)
        {
            SecurityConfigurationBuilder builder = CreateImportedConfigurationBuilder(protectedFolder);

            // For a folder that does not exist, no version is read and no migration runs; the
            // builder is returned as created.
            if (protectedFolder.Exists())
            {
                Version configVersion = builder.GetConfigVersion();

                RunMigrations(protectedFolder, configVersion);
            }

            return builder;
        }

        private SecurityConfigurationBuilder CreateImportedConfigurationBuilder(IProtectedFolder protectedFolder)
        {
            ConfigurationSourceProvider otherSourceProvider = new BackupConfigurationSourceProvider(protectedFolder, Log);

            return new SecurityConfigurationBuilder(otherSourceProvider.Create(), WinUsers, Log);
        }

        private void RunMigrations(IProtectedFolder protectedFolder, Version configVersion)
        {
            var migrator = new ConfigurationMigrator(protectedFolder, WinUsers, Log);

            migrator.Migrate(configVersion);
        }
    }
}
