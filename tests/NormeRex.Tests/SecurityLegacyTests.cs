namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using NormeRex.PlugIns.Interfaces.Security;
    using SecurityManagementLibrary;
    using Xunit;

    /// <summary> The older security manager of SecurityManagementLibrary, made by its factory from the settings file that names its modules. </summary>
    public class SecurityLegacyTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityLegacy" + Guid.NewGuid().ToString("N"));

        public SecurityLegacyTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Users.xml"),
                "<Users><User UserName='anna' Password='secret' Enabled='true' Group='g1' Level='User' /></Users>");
            var settings = new Dictionary<string, string>
            {
                ["AuthenticationAssembly"] = "NormeRex", ["AuthenticationClass"] = "XmlAuthenticationLibrary.SimpleXmlAuthentication",
                ["AuthenticationConfig"] = "Users.xml",
                ["AuthorisationAssembly"] = "NormeRex.Tests", ["AuthorisationClass"] = typeof(GroupAuthorisation).FullName,
                ["AuthorisationGroupsConfig"] = "Groups.xml", ["AuthorisationDefinitionsConfig"] = "Definitions.xml",
                ["LogInLogAssembly"] = "NormeRex.Tests", ["LogInLogClass"] = typeof(LogRecorder).FullName,
                ["LogInLogXmlFilePath"] = "LogIn.xml", ["LoginLogFileInitFrequency"] = "Month",
                ["AuditTrailAssembly"] = "NormeRex.Tests", ["AuditTrailClass"] = typeof(LogRecorder).FullName,
                ["AuditTrailXmlFilePath"] = "Audit.xml", ["AuditTrailFileInitFrequency"] = "Month",
                ["FailedLoginAttemptsCount"] = "2", ["PasswordAging"] = "0", ["PasswordHistoryCount"] = "0",
                ["PasswordMinLength"] = "0", ["SessionDuration"] = "0", ["EncryptPassword"] = "false", ["EncryptionKey"] = "",
            };
            var lines = new List<string> { "<configuration><appSettings>" };
            foreach (var s in settings) lines.Add($"<add key='{s.Key}' value='{s.Value}' />");
            lines.Add("</appSettings></configuration>");
            File.WriteAllLines(Path.Combine(folder, "Security.config"), lines);
            LogRecorder.Entries.Clear();
        }

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(folder)) File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SecurityManagerLogsInThroughTheXmlModuleItsSettingsName()
        {
            using (var manager = SecurityManagerFactory.Create("Security.config", folder))
            {
                var console = new Console();
                Assert.Equal("XmlAuthenticationLibrary.SimpleXmlAuthentication", manager.AuthenticationClass);

                Assert.True(manager.AutoLogIn(null, "Anna", "secret", console));
                Assert.Equal("anna", manager.LoggedInUser);
                Assert.True(manager.CanUserPerformOperation("Protocols", "Edit"));
                Assert.False(manager.CanUserPerformOperation("Protocols", "Delete"));
                manager.LogOut();
                Assert.Null(manager.LoggedInUser);
                Assert.Contains("LogOut anna", LogRecorder.Entries);
            }
        }

        [Fact]
        public void WrongPasswordsAreRefusedLoggedAndLockTheUserOut()
        {
            using (var manager = SecurityManagerFactory.Create("Security.config", folder))
            {
                var console = new Console();
                Assert.False(manager.AutoLogIn(null, "anna", "wrong", console));
                Assert.Null(manager.LoggedInUser);
                Assert.Contains("LogIn anna False", LogRecorder.Entries);

                // The second failure reaches the settings' FailedLoginAttemptsCount: then the right password is refused too
                Assert.False(manager.AutoLogIn(null, "anna", "wrong", console));
                Assert.Contains("LockedOut anna", LogRecorder.Entries);
                Assert.False(manager.AutoLogIn(null, "anna", "secret", console));
                Assert.Null(manager.LoggedInUser);
            }
        }

        [Fact]
        public void ALockOutIsKeptForTheNextManager()
        {
            using (var manager = SecurityManagerFactory.Create("Security.config", folder))
            {
                manager.AutoLogIn(null, "anna", "wrong", new Console());
                manager.AutoLogIn(null, "anna", "wrong", new Console());
            }

            using (var manager = SecurityManagerFactory.Create("Security.config", folder))
                Assert.False(manager.AutoLogIn(null, "anna", "secret", new Console()));
        }

        [Fact]
        public void AnUnreadableUsersFileIsRefused()
        {
            File.WriteAllText(Path.Combine(folder, "Users.xml"), "<Users><User UserName='anna'");

            Assert.Throws<InvalidOperationException>(() => SecurityManagerFactory.Create("Security.config", folder));
        }

        [Fact]
        public void AnAutomaticLogInRefusedEndsThePreviousUsersSession()
        {
            using (var manager = SecurityManagerFactory.Create("Security.config", folder))
            {
                var console = new Console();
                Assert.True(manager.AutoLogIn(null, "anna", "secret", console));

                Assert.False(manager.AutoLogIn(null, "anna", "wrong", console));
                Assert.Null(manager.LoggedInUser);
            }
        }

        [Fact]
        public void WindowsAutoLogInLogsInTheConfiguredDefaultUser()
        {
            var authentication = new WindowsAuthenticationLibrary.AutoWindowsAuthentication();
            authentication.Initialise(Path.Combine(folder, "Users.xml"));
            var container = (IDefaultCredentialsContainer)authentication;
            container.Initialise("operator", "");

            Assert.True(container.AutoLogIn());
            Assert.Equal("operator", authentication.LoggedInUser);
        }

        [Fact]
        public void SettingsWithoutTheAuthenticationModuleAreRefused()
        {
            var config = Path.Combine(folder, "Security.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("AuthenticationClass", "Other"));
            Assert.Throws<SecurityManagerException>(() => SecurityManagerFactory.Create("Security.config", folder));
        }

        /// <summary> Group g1 may edit protocols only (no authorisation module of the plug-in contracts stands in the repo). </summary>
        public class GroupAuthorisation : IAuthorisation
        {
            public void Initialise(string groupsConfig, string definitionsConfig) { }
            public bool CanUserPerformOperation(string userGroupId, string definition, string operation) => userGroupId == "g1" && definition == "Protocols" && operation == "Edit";
            public IEnumerable<AuthorisationGroupTitle> GetAvailableAuthorisationGroups() => new AuthorisationGroupTitle[0];
            public AuthorisationGroup GetAuthorisationGroupDetails(string groupId) => null;
            public AuthorisationGroup BuildGroupTemplate() => null;
            public void CreateAuthorisationGroup(AuthorisationGroup authorisationGroup) { }
            public void UpdateAuthorisationGroup(AuthorisationGroup authorisationGroup) { }
            public void RemoveAuthorisationGroup(string groupName) { }
        }

        /// <summary> Login log and audit trail that keep their entries in memory. </summary>
        public class LogRecorder : ILogInLog, IAuditTrail
        {
            public static readonly List<string> Entries = new List<string>();
            public void Initialise(string logFolder, string masterFileName, LogFileInitFrequency fileInitFrequency) { }
            public void LogLogInAttempt(object user, bool success, string description) => Entries.Add($"LogIn {user} {success}");
            public void LogUserLockedOut(object user, string description) => Entries.Add($"LockedOut {user}");
            public void LogLogOut(object user) => Entries.Add($"LogOut {user}");
            public void AddEntry(object user, string type, string xmlEntry) => Entries.Add($"{type} {user}");
            public void ExportLogAsXml(string filePath) { }
            public void DeleteAll() { }
            public void Dispose() { }
        }

        private class Console : IUserManagementConsole
        {
            public event Action<IUserSessionConsole> Closed;
            public void Close() => Closed?.Invoke(this);
            public void Display(object ownerWindowHandle, ManagementConsoleConfiguration configuration, ILogOutMonitoring logOutMonitoring, IAuthorisation authorisation, ILogInLog logInLog,
                IAuditTrail auditTrail, Func<IEnumerable<IUserSettings>, string> usersValidator, Func<IEnumerable<AuthorisationGroup>, string> groupsValidator, string loggedInLastSummary) { }
            public bool DisplayChangePassword(object ownerWindowHandle, ManagementConsoleConfiguration configuration, ILogOutMonitoring logOutMonitoring, bool force) => false;
        }
    }
}
