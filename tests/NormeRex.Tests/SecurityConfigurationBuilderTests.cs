namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.IO;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using Xunit;

    /// <summary>
    /// The security configuration readers and writers: a configuration's registry settings written by
    /// RegistryConfigurationWriter into a security folder's Registry.config (as an export keeps them), beside the
    /// folder's MAD.config and Users.xml, and built back by SecurityConfigurationBuilder from that folder as a backup
    /// source (BackupConfigurationSourceProvider), the way ConfigurationFilesReader and the shared desktop's
    /// SecurityConfigurator build it.
    /// </summary>
    public class SecurityConfigurationBuilderTests : IDisposable
    {
        private const string GroupAuthenticationClass = "NormeRex.Security.WindowsGroupAuthentication.WindowsGroupAuthentication";

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSecurityBuilder" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Log log = new Log();
        private readonly IProtectedFolder protectedFolder;
        private readonly ConfigurationFilesGateway gateway;
        private readonly WinUsers winUsers = new WinUsers();

        public SecurityConfigurationBuilderTests()
        {
            protectedFolder = ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder));
            gateway = new ConfigurationFilesGateway(protectedFolder, log);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary> Windows accounts of the machine "PC": a name resolves to its SID and back. </summary>
        private sealed class WinUsers : IWinUsers
        {
            public readonly Dictionary<string, string> Sids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { @"PC\labuser", "S-1-5-21-1001" } };

            public string GetUserIdentityNameBySid(string sid)
            {
                foreach (var pair in Sids)
                    if (pair.Value == sid)
                        return pair.Key;
                return null;
            }

            public string GetUserSid(string identityName)
            {
                return identityName != null && Sids.TryGetValue(identityName, out var sid) ? sid : null;
            }
        }

        private static configuration SystemConfiguration(params string[] keysAndValues)
        {
            var model = new configuration();
            for (var i = 0; i < keysAndValues.Length; i += 2)
                model.CreateOrUpdate(keysAndValues[i], keysAndValues[i + 1]);
            return model;
        }

        /// <summary> Writes the registry part of the configuration into the folder's Registry.config. </summary>
        private RegistryConfiguration WriteRegistry(SecurityConfiguration configuration)
        {
            var model = new configuration();
            var registry = new RegistryConfiguration(model, log);
            new RegistryConfigurationWriter(registry, winUsers).Write(configuration);
            gateway.WriteRegistryConfiguration(model);
            return registry;
        }

        private SecurityConfigurationBuilder Builder()
        {
            return new SecurityConfigurationBuilder(new BackupConfigurationSourceProvider(protectedFolder, log).Create(), winUsers, log);
        }

        [Fact]
        public void ConfigurationWrittenToTheSecurityFolderIsBuiltBack()
        {
            var written = new SecurityConfiguration { Enable = true };
            written.DataFolder.Path = @"D:\Assay Data";
            written.DataFolder.IsProtected = true;
            written.ApprovedImport.Enabled = true;
            written.ApprovedImport.Folder = @"D:\Approved";
            written.ApprovedImport.UseImpersonation = true;
            written.ApprovedImport.Username = "importer";
            written.ApprovedImport.Password = "pw";
            written.ApprovedImport.Domain = "LAB";
            written.ApprovedImport.LogonType = LogonType.Network;
            written.ReportProtection.Enabled = true;
            written.ReportProtection.WordProtectReportElementsOnly = true;
            written.Signatures.Enabled = true;
            written.Signatures.SignatureRequiresSignerToRemainValid = true;
            written.DataCertification.Method = DataCertificationMethod.SHA256;
            written.Autologin.AnyWindowsAccount = true;
            written.Authentication.RoutineAccount = @"PC\labuser";
            WriteRegistry(written);

            gateway.WriteSystemConfiguration(SystemConfiguration(
                "AuthenticationClass", GroupAuthenticationClass,
                "SessionDuration", "600",
                "RefreshUsersOnAppLaunch", "True",
                "UseAutologinAccount", "True",
                "LogInLogClass", "NormeRex.Security.Logs.SQLite.LogInLogSQLiteLogProvider"));
            var users = new Users { LocalSysAdmin = @"PC\anna,PC\bert", WindowsGroup = "Lab Users", UserDomain = "LAB", UserManagementDomain = true, UserManagementDomainSpecified = true };
            users.GetOrCreateUser("MAD Autologin", "fa364d55-a888-47b2-a75b-35f77576ab6d").Group = "RunAndReview";
            gateway.WriteUsersConfiguration(users);

            var builder = Builder();
            var read = builder.Build(false);

            Assert.True(read.Enable);
            Assert.Equal(new Version(10, 0), builder.GetConfigVersion());
            Assert.Equal(@"D:\Assay Data", read.DataFolder.Path);
            Assert.True(read.DataFolder.IsProtected);
            Assert.True(read.ApprovedImport.Enabled && read.ApprovedImport.UseImpersonation);
            Assert.Equal(@"D:\Approved", read.ApprovedImport.Folder);
            Assert.Equal(new ImpersonationAccount("importer", "pw", "LAB", LogonType.Network), read.ApprovedImport.GetImpersonationAccount());
            Assert.True(read.ReportProtection.Enabled && read.ReportProtection.WordProtectReportElementsOnly);
            Assert.True(read.Signatures.Enabled && read.Signatures.SignatureRequiresSignerToRemainValid);
            Assert.Equal(DataCertificationMethod.SHA256, read.DataCertification.Method);
            Assert.True(read.Autologin.AnyWindowsAccount);
            Assert.True(read.Autologin.Enabled);
            Assert.Equal("RunAndReview", read.Autologin.AuthorizationGroup);
            // The routine account is kept in the registry by its SID and read back as the user name
            Assert.Equal("labuser", read.Authentication.RoutineAccount);
            Assert.Equal(AuthenticationMethod.MAD, read.Authentication.Method);
            Assert.Equal("Lab Users", read.Authentication.Group);
            Assert.Equal("LAB", read.Authentication.DomainName);
            Assert.Equal(AuthenticationContext.Domain, read.Authentication.Context);
            Assert.Equal(600, read.Options.SessionDuration);
            Assert.True(read.Options.RefreshUsersOnAppLaunch);
            Assert.False(read.Options.RefreshUsersOnSMLaunch);
            Assert.Equal(LoggingMethod.SQLite, read.Logs.Method);
            Assert.Equal(@"PC\anna", read.Administrators.Primary);
            Assert.Equal(@"PC\bert", read.Administrators.Secondary);
            // Without extended data the files' models are not carried
            Assert.Null(read.Extended.Users);
        }

        [Fact]
        public void RegistryWriterClearsCredentialsOfFeaturesThatAreOff()
        {
            var written = new SecurityConfiguration { Enable = true };
            written.DataFolder.Path = @"D:\Assay Data";
            written.DataFolder.IsProtected = false;
            written.DataFolder.UseCustomCredentials = true;
            written.DataFolder.Username = "keeper";
            written.DataFolder.LogonType = LogonType.Batch;
            written.ApprovedImport.Enabled = false;
            written.ApprovedImport.Folder = @"D:\Approved";
            written.ApprovedImport.UseImpersonation = true;
            written.ApprovedImport.Username = "importer";
            written.ReportProtection.Enabled = false;
            written.ReportProtection.WordProtectReportElementsOnly = true;
            written.Signatures.SignatureRequiresSignerToRemainValid = true;
            written.Authentication.RoutineAccount = @"PC\nobody";

            var registry = WriteRegistry(written);

            Assert.False(registry.UseCustomAssayDataFolderCredentials);
            Assert.Equal(string.Empty, registry.AssayDataFolderUsername);
            Assert.Equal((int)LogonType.Interactive, registry.AssayDataFolderLogonType);
            Assert.Equal(string.Empty, registry.ApprovedImportFolder);
            Assert.False(registry.UseApprovedImportFolderImpersonation);
            Assert.Equal(string.Empty, registry.ApprovedImportFolderUsername);
            Assert.False(registry.WordProtectReportElementsOnly);
            Assert.False(registry.SignatureRequiresSignerToRemainValid);
            // A routine account with no SID is kept by its name
            Assert.Equal(@"PC\nobody", registry.WindowsAccountRoutine);
            // The internal accounts' passwords are still the built-in ones: the registry is left without them
            Assert.Equal(string.Empty, registry.InternalDataAccountPassword);
            Assert.Equal(string.Empty, registry.InternalManagerAccountPassword);
        }

        [Fact]
        public void BuilderFallsBackWhereTheFilesAndRegistryHoldNothing()
        {
            WriteRegistry(new SecurityConfiguration());
            gateway.WriteSystemConfiguration(SystemConfiguration("AuthenticationClass", "Some.Other.Authentication", "UseAutologinAccount", "maybe"));
            gateway.WriteUsersConfiguration(new Users { User = new UsersUser[0] });
            var model = gateway.ReadRegistryConfiguration();
            model.CreateOrUpdate("DataFolder", "");
            model.CreateOrUpdate("ApprovedImportFolderLogonType", "7");
            gateway.WriteRegistryConfiguration(model);

            var read = Builder().Build(true);

            Assert.Equal(EnhancedSecuritySettings.DefaultUsersDataFolder, read.DataFolder.Path);
            Assert.Equal(LogonType.NewCredentials, read.ApprovedImport.LogonType);
            Assert.Equal(AuthenticationMethod.Windows, read.Authentication.Method);
            Assert.Equal(AuthenticationContext.Local, read.Authentication.Context);
            Assert.Equal(SecuritySettings.DefaultUsersGroupName, read.Authentication.Group);
            Assert.Null(read.Autologin.Enabled);
            Assert.Null(read.Autologin.AuthorizationGroup);
            Assert.Equal(string.Empty, read.Administrators.Primary);
            Assert.Equal(LoggingMethod.Xml, read.Logs.Method);
            // With extended data the files' models are carried, and the logs (none written) exported
            Assert.NotNull(read.Extended.Users);
            Assert.Equal("Some.Other.Authentication", read.Extended.SystemConfiguration.GetValueOrDefault("AuthenticationClass"));
            Assert.False(read.Logs.HasLoginLogs());
        }

        [Fact]
        public void ManagerFolderAccountTakesTheRegistryPasswordWhenOneIsKept()
        {
            var registry = new RegistryConfiguration(new configuration(), log);
            var provider = new InternalSecurityAccountProvider(registry);

            Assert.Equal(new ImpersonationAccount(EnhancedSecuritySettings.AccountSecurityDataUserName, EnhancedSecuritySettings.AccountSecurityDataPassword), provider.GetManagerFolderAccount());

            registry.InternalManagerAccountPassword = "kept";
            Assert.Equal(new ImpersonationAccount(EnhancedSecuritySettings.AccountSecurityDataUserName, "kept"), provider.GetManagerFolderAccount());

            // A configuration read with that password writes it back; the built-in one is never written
            var configuration = new SecurityConfiguration();
            configuration.InternalAccounts.ManagerAccountPassword = "changed";
            new RegistryConfigurationWriter(registry, winUsers).Write(configuration);
            Assert.Equal("changed", registry.InternalManagerAccountPassword);
            Assert.Equal(string.Empty, registry.InternalDataAccountPassword);
        }

        [Fact]
        public void FolderWithoutItsUsersFileIsBuiltFromTheDefaultUsersFile()
        {
            // Without the stored users file the builder falls back to the embedded default Users.xml (the security files' Assets):
            // no administrators, the default group, local accounts
            WriteRegistry(new SecurityConfiguration());
            gateway.WriteSystemConfiguration(SystemConfiguration("AuthenticationClass", GroupAuthenticationClass));

            var read = Builder().Build(false);

            Assert.Equal(AuthenticationMethod.MAD, read.Authentication.Method);
            Assert.Equal(string.Empty, read.Administrators.Primary);
            Assert.Equal(SecuritySettings.DefaultUsersGroupName, read.Authentication.Group);
            Assert.Equal(AuthenticationContext.Local, read.Authentication.Context);
        }
    }
}
