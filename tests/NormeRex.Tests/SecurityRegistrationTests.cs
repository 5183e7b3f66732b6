namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Security.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using Xunit;

    /// <summary>
    /// ConfigurationFilesReader: the stored security configuration of a folder (as a backup or an export keeps it:
    /// Registry.config, MAD.config, Users.xml) read through SecurityConfigurationBuilder, migrations run by the stored version.
    /// </summary>
    public class SecurityRegistrationTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSecurityFiles" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Log log = new Log();
        private readonly NoWinUsers winUsers = new NoWinUsers();

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary> A machine without Windows accounts: no name has a SID. </summary>
        private sealed class NoWinUsers : IWinUsers
        {
            public string GetUserIdentityNameBySid(string sid) { return null; }

            public string GetUserSid(string identityName) { return null; }
        }

        private IFolder Folder()
        {
            return new DiskFileSystem(log).GetFolder(folder);
        }

        [Fact]
        public void ConfigurationStoredInAFolderIsReadBack()
        {
            var stored = new SecurityConfiguration { Enable = true };
            stored.DataFolder.Path = @"D:\Assay Data";
            stored.Signatures.Enabled = true;
            var registry = new configuration();
            new RegistryConfigurationWriter(new RegistryConfiguration(registry, log), winUsers).Write(stored);
            var gateway = new ConfigurationFilesGateway(ProtectedFolder.Create(Folder()), log);
            gateway.WriteRegistryConfiguration(registry);
            var system = new configuration();
            system.CreateOrUpdate("SessionDuration", "300");
            gateway.WriteSystemConfiguration(system);
            gateway.WriteUsersConfiguration(new Users { LocalSysAdmin = @"PC\anna", User = new UsersUser[0] });

            var read = new ConfigurationFilesReader(winUsers, log).Read(Folder());

            Assert.True(read.Enable);
            Assert.Equal(@"D:\Assay Data", read.DataFolder.Path);
            Assert.True(read.Signatures.Enabled);
            Assert.Equal(300, read.Options.SessionDuration);
            Assert.Equal(@"PC\anna", read.Administrators.Primary);
            // Read with extended data: the folder's user list is carried with the configuration
            Assert.NotNull(read.Extended.Users);
        }

        private sealed class Options : ISecurityOptions
        {
            public int FailedLoginAttemptsCount { get; set; }
            public int SessionDuration { get; set; }
            public int PasswordHistoryCount { get; set; }
            public int PasswordAging { get; set; }
            public int PasswordMinLength { get; set; }
            public bool EncryptPassword { get; set; }
            public string EncryptionKey { get; set; }
            public bool SynchronizeMultipleProcesses { get; set; }
            public string AuthenticationControllerAssemblyName { get; set; }
            public bool RefreshUsersOnAppLaunch { get; set; }
            public bool RefreshUsersOnSMLaunch { get; set; }
        }

        /// <summary>
        /// The security options screen (SecurityOptionsWindow on SecuritySettingsViewModel, internal): the options as
        /// loaded are saved back with a disabled feature as 0, a short session shown and saved as 300 seconds and no
        /// encryption key while encryption is off.
        /// </summary>
        [Fact]
        public void SecurityOptionsAreSavedAsTheOptionsScreenShowsThem()
        {
            var type = typeof(ConfigurationFilesReader).Assembly.GetType("App.Archiving.SecuritySettingsViewModel", true);
            var stored = new Options { FailedLoginAttemptsCount = 0, SessionDuration = 10, PasswordHistoryCount = 4, PasswordAging = 90, PasswordMinLength = 8, EncryptPassword = false, EncryptionKey = "key", RefreshUsersOnAppLaunch = true };
            var viewModel = Activator.CreateInstance(type, stored, true, false);

            var saved = (ISecurityOptions)type.GetMethod("ToSecurityOptions").Invoke(viewModel, null);

            Assert.Equal(0, saved.FailedLoginAttemptsCount);
            Assert.Equal(300, saved.SessionDuration);
            Assert.Equal(90, saved.PasswordAging);
            Assert.Equal(4, saved.PasswordHistoryCount);
            Assert.Equal(8, saved.PasswordMinLength);
            Assert.Equal(string.Empty, saved.EncryptionKey);
            Assert.True(saved.RefreshUsersOnAppLaunch);
            Assert.Equal("NormeRex.Security.Plugins.Access", saved.AuthenticationControllerAssemblyName);
        }
    }
}
