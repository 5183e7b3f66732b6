namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using NormeRex.Data;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Security.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.Security.Authorisation;
    using NormeRex.Security.Common;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using Xunit;

    /// <summary>
    /// The default security files (embedded under NormeRex.Security.Files.Assets): a new security folder written from a
    /// configuration by ConfigurationFilesWriter, as SecurityConfigurator (the setup wizard's) writes it, and
    /// built back by SecurityConfigurationBuilder; the rights the programs ask for (Operations) held by the
    /// default groups; and an older folder brought up by ConfigurationMigrator, as ConfigurationFilesReader
    /// runs it by the folder's stored version.
    /// </summary>
    public class SecurityDefaultFilesTests : IDisposable
    {
        private const string AnnaSid = "S-1-5-21-1001";

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexDefaultFiles" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Log log = new Log();
        private readonly IProtectedFolder protectedFolder;
        private readonly ConfigurationFilesGateway gateway;
        private readonly WinUsers winUsers = new WinUsers();

        public SecurityDefaultFilesTests()
        {
            protectedFolder = ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder));
            gateway = new ConfigurationFilesGateway(protectedFolder, log);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary> Windows accounts of the machine "PC": only anna has a SID (no "admin" account). </summary>
        private sealed class WinUsers : IWinUsers
        {
            public string GetUserIdentityNameBySid(string sid) { return sid == AnnaSid ? @"PC\anna" : null; }

            public string GetUserSid(string identityName) { return identityName == @"PC\anna" ? AnnaSid : null; }
        }

        /// <summary> The directory services: not asked for accounts whose SID is known. </summary>
        private sealed class NoWindowsAccounts : IWindowsAccounts
        {
            public ISecurityIdentity FindIdentity(string identityName, UserCredentials? credentials = null) { return null; }
            public ISecurityIdentity GetCurrentUser() { throw new NotSupportedException(); }
            public ISecurityIdentity FindIdentityById(string userId, string domainName, UserCredentials? credentials = null) { throw new NotSupportedException(); }
            public IdentitySearchResult GetUsersOfLocalGroup(string groupName, UserCredentials? credentials = null) { throw new NotSupportedException(); }
            public bool ValidateCredentials(UserCredentials credentials) { throw new NotSupportedException(); }
            public bool IsDomainAccessible(string domainName) { throw new NotSupportedException(); }
            public ISecurityIdentity GetOrCreateLocalUser(string name, string password, string description) { throw new NotSupportedException(); }
            public ISecurityIdentity GetOrCreateLocalGroup(string groupName) { throw new NotSupportedException(); }
            public ISecurityIdentity GetAdminsGroupIdentity() { throw new NotSupportedException(); }
            public ISecurityIdentity GetUsersGroupIdentity() { throw new NotSupportedException(); }
            public void AddUserToGroup(ISecurityIdentity identity, string groupName) { throw new NotSupportedException(); }
            public void AddUserToGroup(string identityName, string groupName) { throw new NotSupportedException(); }
            public bool GroupContains(ISecurityIdentity group, ISecurityIdentity user, UserCredentials? credentials = null) { throw new NotSupportedException(); }
        }

        /// <summary> A new configuration as the setup wizard hands it over: nothing imported, so the files start from the defaults. </summary>
        private void WriteNewFolder()
        {
            var configuration = new SecurityConfiguration { Enable = true };
            configuration.Authentication.Method = AuthenticationMethod.MAD;
            configuration.Authentication.Group = "Lab Users";
            configuration.Authentication.Context = AuthenticationContext.Local;
            configuration.Administrators.Primary = @"PC\anna";
            configuration.Autologin.Enabled = true;
            configuration.Autologin.AuthorizationGroup = "RunAndReview";
            configuration.Logs.Method = LoggingMethod.SQLite;
            configuration.Options.SessionDuration = 600;

            new ConfigurationFilesWriter(gateway, new LogsAccess(protectedFolder, log), winUsers, new NoWindowsAccounts(), log).Write(configuration);
        }

        [Fact]
        public void NewSecurityFolderIsWrittenFromTheDefaultFilesAndBuiltBack()
        {
            WriteNewFolder();

            var read = new SecurityConfigurationBuilder(new BackupConfigurationSourceProvider(protectedFolder, log).Create(), winUsers, log).Build(true);

            Assert.Equal(AuthenticationMethod.MAD, read.Authentication.Method);
            Assert.Equal("Lab Users", read.Authentication.Group);
            Assert.Equal(AuthenticationContext.Local, read.Authentication.Context);
            Assert.Equal(@"PC\anna", read.Administrators.Primary);
            Assert.True(read.Autologin.Enabled);
            Assert.Equal("RunAndReview", read.Autologin.AuthorizationGroup);
            Assert.Equal(600, read.Options.SessionDuration);
            Assert.Equal(LoggingMethod.SQLite, read.Logs.Method);
            // Kept from the default MAD.config: the authorisation module and the log files' frequency
            // SecurityManagerFactory reads
            var system = read.Extended.SystemConfiguration;
            Assert.Equal("NormeRex.Security.Authorisation.SimpleXmlAuthorisation", system.GetValueOrDefault("AuthorisationClass"));
            Assert.Equal("Month", system.GetValueOrDefault("LoginLogFileInitFrequency"));
            Assert.Equal("Month", system.GetValueOrDefault("AuditTrailFileInitFrequency"));
            // The administrator is added by the SID of the Windows account, unrestricted
            var anna = read.Extended.Users.FindUserByName(@"PC\anna");
            Assert.Equal(AnnaSid, anna.UserId);
            Assert.Equal("Unrestricted", anna.Group);
            Assert.Equal(UserLevel.SystemAdministrator, anna.Level);
            Assert.Equal("RunAndReview", read.Extended.Users.FindUserByName(SecurityConstants.AutologinUserName).Group);
            Assert.Equal(new[] { "Unrestricted", "RunAndReview", "Review" }, read.Extended.AuthorisationGroups.Group.Select(g => g.Id));
            Assert.Contains(read.Extended.ElectronicSignatureDefinitions.Reason, r => r.HasAction(ActionType.TakeAuthorship));
        }

        [Fact]
        public void DefaultGroupsHoldEveryRightTheProgramsAskFor()
        {
            WriteNewFolder();
            var container = new DependencyContainer();
            container.RegisterInstance<IConfigurationFilesGateway>(gateway);
            var authorisation = new SimpleXmlAuthorisation(container);
            authorisation.Initialise();

            // Every operation in Operations (the rights the screens and tools check) is defined and set in each group
            var operations = typeof(Operations).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (Operation)f.GetValue(null)).ToList();
            foreach (var group in new[] { "Unrestricted", "RunAndReview", "Review" })
            {
                var details = authorisation.GetAuthorisationGroupDetails(group);
                foreach (var operation in operations)
                    Assert.Single(details.Definitions.Single(d => d.Id == operation.Def).Operations, o => o.Id == operation.Op);
            }

            Assert.True(authorisation.CanUserPerformOperation("Unrestricted", Operations.Delete.Def, Operations.Delete.Op));
            Assert.False(authorisation.CanUserPerformOperation("Unrestricted", Operations.ImportMeasurementRequiresCertification.Def, Operations.ImportMeasurementRequiresCertification.Op));
            Assert.True(authorisation.CanUserPerformOperation("RunAndReview", Operations.LaunchProtocol.Def, Operations.LaunchProtocol.Op));
            Assert.False(authorisation.CanUserPerformOperation("RunAndReview", Operations.Delete.Def, Operations.Delete.Op));
            Assert.True(authorisation.CanUserPerformOperation("RunAndReview", Operations.ProtocolApprovalForLaunch.Def, Operations.ProtocolApprovalForLaunch.Op));
            Assert.True(authorisation.CanUserPerformOperation("Review", Operations.OpenResults.Def, Operations.OpenResults.Op));
            Assert.False(authorisation.CanUserPerformOperation("Review", Operations.LaunchProtocol.Def, Operations.LaunchProtocol.Op));

            // A group whose results need authorship can sign for it; the reviewers approve
            Assert.True(authorisation.CanUserSignDocument("RunAndReview", "Authorship", false));
            Assert.False(authorisation.CanUserSignDocument("RunAndReview", "Approve", true));
            Assert.True(authorisation.CanUserSignDocument("Review", "Approve", true));
        }

        private static AuthorisationGroupsGroupDefinition Definition(string id, params string[] operations)
        {
            return new AuthorisationGroupsGroupDefinition { Id = id, Operation = operations.Select(o => new AuthorisationGroupsGroupDefinitionOperation { Id = o, Value = true }).ToArray() };
        }

        [Fact]
        public void OlderFolderIsUpgradedFromTheDefaultFiles()
        {
            // A folder of version 6.0: groups without signatures, scripting, quick editing, certified exports or import
            // integrity, an "admin" account, no signature definitions
            var registry = new configuration();
            registry.CreateOrUpdate("Enabled", "True");
            registry.CreateOrUpdate("ConfigVersion", "6.0");
            gateway.WriteRegistryConfiguration(registry);
            var system = new configuration();
            system.CreateOrUpdate("AuthenticationClass", "NormeRex.Security.WindowsGroupAuthentication.WindowsGroupAuthentication");
            gateway.WriteSystemConfiguration(system);
            gateway.WriteUsersConfiguration(new Users
            {
                LocalSysAdmin = @"PC\anna",
                User = new[] { new UsersUser { UserName = "admin", Group = "Unrestricted" }, new UsersUser { UserName = @"PC\anna", UserId = AnnaSid, Group = "Unrestricted" } },
            });
            gateway.WriteAuthorisationGroups(new AuthorisationGroups
            {
                Group = new[]
                {
                    new AuthorisationGroupsGroup
                    {
                        Id = "RunAndReview", Name = "Run and review",
                        Definition = new[] { Definition("General", "LaunchProtocol"), Definition("Analysis", "Calculate"), Definition("DataImport", "ImportMeasurement"), Definition("DataExport", "ExportDataPDF") },
                    },
                    new AuthorisationGroupsGroup { Id = "Lab", Name = "Lab", Definition = new[] { Definition("General", "OpenResults") } },
                    new AuthorisationGroupsGroup { Id = "Empty", Name = "Empty" },
                },
            });
            gateway.WriteAuthorisationDefinitions(new AuthorisationDefinitions { Definition = new[] { new AuthorisationDefinitionsDefinition { Id = "General", Name = "General" } } });

            var read = new ConfigurationFilesReader(winUsers, log).Read(new DiskFileSystem(log).GetFolder(folder));

            var groups = gateway.ReadAuthorisationGroups().Group;
            var runAndReview = groups.Single(g => g.Id == "RunAndReview");
            Bool(runAndReview, "General", "LaunchProtocol", true);
            // Signatures and scripting as the template group has them; the operations the template adds to held definitions
            Assert.Equal("Review,Authorship", runAndReview.SigningRightsResults);
            Bool(runAndReview, "ElectronicSignatures", "ProtocolApprovalForLaunch", true);
            Bool(runAndReview, "Scripting", "CreateEditScripts", false);
            Bool(runAndReview, "Analysis", "EditWithQuickProtocolEditor", false);
            Bool(runAndReview, "DataExport", "CertifyExports", true);
            Bool(runAndReview, "DataImport", "ValidateInternalImportIntegrity", true);
            // A group the template does not know gets the built-in signature and scripting rights
            var lab = groups.Single(g => g.Id == "Lab");
            Assert.Equal("Review", lab.SigningRightsProtocol);
            Bool(lab, "ElectronicSignatures", "ResultsAuthorshipForSaving", true);
            Bool(lab, "Scripting", "ExecuteScripts", true);
            Assert.Equal(3, lab.Definition.Length);
            // A group saved without definitions gets them too
            Bool(groups.Single(g => g.Id == "Empty"), "Scripting", "ExecuteScripts", true);

            Assert.Equal(new EmbeddedConfigurationGateway().ReadAuthorisationDefinitions().SerializeToString(), gateway.ReadAuthorisationDefinitions().SerializeToString());
            Assert.Equal(6, gateway.ReadSignatureDefinitions().Reason.Length);
            Assert.Equal("ElectronicSignaturesDefinitions.xml", gateway.ReadSystemConfiguration().GetValueOrDefault("ElectronicSignaturesDefinitionsConfig"));
            Assert.Null(gateway.ReadUsersConfiguration().FindUserByName("admin"));
            // The configuration is built from the upgraded files
            Assert.Equal(new[] { @"PC\anna" }, read.Extended.Users.User.Select(u => u.UserName));
            Assert.Equal(AuthenticationMethod.MAD, read.Authentication.Method);
        }

        private static void Bool(AuthorisationGroupsGroup group, string definition, string operation, bool value)
        {
            Assert.Equal(value, group.Definition.Single(d => d.Id == definition).Operation.Single(o => o.Id == operation).Value);
        }
    }
}
