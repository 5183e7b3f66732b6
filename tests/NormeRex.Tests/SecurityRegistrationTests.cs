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
    /// 020's ConfigurationFilesReader: the stored security configuration of a folder (as a backup or an export keeps it:
    /// Registry.config, MAD.config, Users.xml) read through 170's builder, migrations run by the stored version.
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
    }
}
