namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security.Common;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using NormeRex.Security.SecurityManagement;
    using NormeRex.Security.SecurityManagement.Transactions;
    using Xunit;

    /// <summary>
    /// The security manager as the desktop client makes it: SecurityManagerFactory reads the security configuration
    /// (MAD.config in the manager's folder, through the security files' gateway) and loads the modules it names by
    /// assembly and class: the XML authorisation, the SQLite login log and audit trail, and an authentication module.
    /// The configuration names a small authentication module of this file. (SecurityManagerClient itself cannot load under Mono: its
    /// ISecurityManagerClient names WPF's Window.)
    /// </summary>
    public class SecurityManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "NormeRexSecurityManager" + Guid.NewGuid().ToString("N"));
        private readonly DependencyContainer container = new DependencyContainer();
        private SecurityManager manager;

        public SecurityManagerTests()
        {
            Directory.CreateDirectory(folder);
            container.RegisterSingleton<ILog, Log>();
            var log = container.Resolve<ILog>();
            var gateway = new ConfigurationFilesGateway(ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder)), log);
            container.RegisterInstance<IConfigurationFilesGateway>(gateway);
            container.RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
            container.RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();
            container.RegisterInstance<IAuthenticationDialog>(new SilentDialog());

            var configuration = new configuration();
            foreach (var setting in new Dictionary<string, string>
            {
                ["AuthenticationAssembly"] = typeof(SecurityManagerTests).Assembly.GetName().Name,
                ["AuthenticationClass"] = typeof(UsersModule).FullName,
                ["AuthorisationAssembly"] = "NormeRex",
                ["AuthorisationClass"] = "NormeRex.Security.Authorisation.SimpleXmlAuthorisation",
                ["LogInLogAssembly"] = "NormeRex",
                ["LogInLogClass"] = "NormeRex.Security.Logs.SQLite.LogInLogSQLiteLogProvider",
                ["LogInLogXmlFilePath"] = Path.Combine(folder, "LoginLog.logdb"),
                ["LoginLogFileInitFrequency"] = "Month",
                ["AuditTrailAssembly"] = "NormeRex",
                ["AuditTrailClass"] = "NormeRex.Security.Logs.SQLite.AuditTrailSQLiteLogProvider",
                ["AuditTrailXmlFilePath"] = Path.Combine(folder, "AuditTrail.logdb"),
                ["AuditTrailFileInitFrequency"] = "Month",
                ["FailedLoginAttemptsCount"] = "2",
            })
            {
                configuration.CreateOrUpdate(setting.Key, setting.Value);
            }
            gateway.WriteSystemConfiguration(configuration);

            var operation = new AuthorisationGroupsGroupDefinitionOperation { Id = "Delete", Value = true };
            var denied = new AuthorisationGroupsGroupDefinitionOperation { Id = "Export", Value = false };
            gateway.WriteAuthorisationGroups(new AuthorisationGroups
            {
                Group = new[]
                {
                    new AuthorisationGroupsGroup
                    {
                        Id = "g1", Name = "Analysts",
                        Definition = new[] { new AuthorisationGroupsGroupDefinition { Id = "Protocol", Operation = new[] { operation, denied } } },
                    },
                },
            });
            gateway.WriteAuthorisationDefinitions(new AuthorisationDefinitions
            {
                Definition = new[]
                {
                    new AuthorisationDefinitionsDefinition
                    {
                        Id = "Protocol", Name = "Protocol",
                        Operation = new[] { new AuthorisationDefinitionsDefinitionOperation { Id = "Delete", Name = "Delete" }, new AuthorisationDefinitionsDefinitionOperation { Id = "Export", Name = "Export" } },
                    },
                },
            });
            gateway.WriteSignatureDefinitions(new ElectronicSignatureDefinitions());
        }

        public void Dispose()
        {
            manager?.Dispose();
            container.Dispose();
            Directory.Delete(folder, true);
        }

        private SecurityManager Create()
        {
            var context = new ApplicationContextFactory(new ApplicationConfiguration("Analysis"), () => true).Create();
            container.RegisterInstance(context);
            manager = container.Resolve<SecurityManagerFactory>().Create(context);
            return manager;
        }

        private UsersModule Module => (UsersModule)container.Resolve<IAuthentication>();

        private List<string> LoginLog(string userId) =>
            container.Resolve<ILogInLog>().EnumerateRecords(r => r.UserId == userId).Select(r => r.ToCSV()).ToList();

        [Fact]
        public async Task UserLogsInThroughTheConfiguredModuleAndIsAuthorisedByTheGroup()
        {
            var securityManager = Create();
            Assert.False(securityManager.CanUserPerformOperation("Protocol", "Delete"));

            Module.Typed = ("anna", "secret");
            Assert.True(await securityManager.LogIn());

            Assert.True(securityManager.IsLoggedIn);
            Assert.Equal("anna", securityManager.LoggedInUserName);
            Assert.Equal("Analysts", securityManager.AuthorizationGroup.Name);
            Assert.True(securityManager.CanUserPerformOperation("Protocol", "Delete"));
            Assert.False(securityManager.CanUserPerformOperation("Protocol", "Export"));
            Assert.False(securityManager.CanUserPerformOperation("Report", "Delete"));
            Assert.EndsWith(",anna,u1,LogIn,True,User anna was logged in.", Assert.Single(LoginLog("u1")));
            Assert.Equal("This is your first log in.", securityManager.LoggedInLastSummary);
        }

        [Fact]
        public async Task WrongPasswordsAreRefusedLoggedAndLockTheUserOutAtTheConfiguredCount()
        {
            var securityManager = Create();

            Module.Typed = ("anna", "guess");
            Assert.False(await securityManager.LogIn());
            Assert.False(securityManager.IsLoggedIn);
            Assert.False(Module.GetUserSettings("u1").IsLocked);

            Assert.False(await securityManager.LogIn());
            Assert.True(Module.GetUserSettings("u1").IsLocked);
            var records = LoginLog("u1");
            Assert.Equal(3, records.Count);
            Assert.EndsWith(",anna,u1,LogIn,False,Wrong password.", records[0]);
            Assert.Contains(",anna,u1,AccountLockedOut,False,User has reached a limit of unsuccessful log in attempts (2)", records[2]);

            // A locked user is refused even with the right password
            Module.Typed = ("anna", "secret");
            Assert.False(await securityManager.LogIn());
            Assert.False(securityManager.CanUserPerformOperation("Protocol", "Delete"));
        }

        [Fact]
        public async Task OperationsAreAuditedUnderTheLoggedInUserOnly()
        {
            var securityManager = Create();
            Assert.Throws<SecurityManagerException>(() => securityManager.AddAuditTrailEntryOperationUnsafe("OperationApproved", "Operation: Protocol Delete"));

            Module.Typed = ("anna", "secret");
            await securityManager.LogIn();
            securityManager.AddAuditTrailEntryOperation("OperationApproved", "Operation: Protocol Delete");

            var entries = container.Resolve<IAuditTrail>().EnumerateRecords(r => true).Select(r => r.ToCSV()).ToList();
            Assert.Equal(3, entries.Count);
            Assert.EndsWith(",anna,u1,Authentication,User anna was logged in.", entries[0]);
            Assert.EndsWith(",anna,u1,Launch Application,Analysis application launched.", entries[1]);
            Assert.EndsWith(",anna,u1,OperationApproved,Operation: Protocol Delete", entries[2]);
        }

        [Fact]
        public async Task ALogInIntoTheOpenSessionWritesNoSecondLaunchEntry()
        {
            var securityManager = Create();
            Module.Typed = ("anna", "secret");
            Assert.True(await securityManager.LogIn());

            // The user management console logs in again before it opens
            Assert.True(await securityManager.LogIn());

            var entries = container.Resolve<IAuditTrail>().EnumerateRecords(r => true).Select(r => r.ToCSV()).ToList();
            Assert.Single(entries, e => e.EndsWith(",Launch Application,Analysis application launched."));
        }

        [Fact]
        public void ConfigurationWithoutAnAuthenticationModuleIsRefused()
        {
            var gateway = container.Resolve<IConfigurationFilesGateway>();
            var configuration = gateway.ReadSystemConfiguration();
            configuration.CreateOrUpdate("AuthenticationClass", "NormeRex.Security.NoSuchAuthentication");
            gateway.WriteSystemConfiguration(configuration);

            var error = Assert.Throws<SecurityManagerException>(() => Create());
            Assert.StartsWith("Failed to initialize the SecurityManager instance. Could not create PlugIn", error.Message);
        }

        [Fact]
        public void UserChangesOfTheConsoleAreStagedThenCommittedToTheUserStoreAsAnUpdate()
        {
            // The security manager opens its user management console over this transaction (its own copy)
            var module = new UsersModule(container);
            var transaction = new TransactionUserManagement(module);
            transaction.UpdateUser("u1", new UserSettings(module.GetUserSettings("u1")) { FullName = "Anna Berg" });
            transaction.SetUserLockedState("u1", true);

            Assert.True(transaction.HasPendingChanges);
            Assert.Equal("Anna Berg", transaction.GetUserSettings("u1").FullName);
            Assert.Null(module.GetUserSettings("u1").FullName);
            Assert.False(module.GetUserSettings("u1").IsLocked);

            transaction.CommitChanges();
            Assert.Equal("Anna Berg", module.GetUserSettings("u1").FullName);
            Assert.True(module.GetUserSettings("u1").IsLocked);
            Assert.False(transaction.HasPendingChanges);
            Assert.True(transaction.HasSubmittedChanges);
        }

        private sealed class SilentDialog : IAuthenticationDialog
        {
            public void DisplayError(string errorMessage, string title) { }
            public void DisplayError(string errorMessage) { }
            public void DisplayAuthenticationDialog(AuthenticationValidator validator, AuthenticationDialogConfig config) { }
            public bool IsDialogDisplayed => false;
            public void ShowCurrentAuthenticationDialog() { }
            public event EventHandler<AuthenticationResult> AuthenticationCompleted;
        }

        /// <summary>
        /// The authentication and user management of an explicit log-in with one user ("anna", group g1): LogIn takes
        /// the name and password the test "typed" and reports the outcome to the security manager by UserStateChanged.
        /// </summary>
        public sealed class UsersModule : IAuthentication, IUserManagement
        {
            private readonly UserSettings user = new UserSettings { UserName = "anna", UserId = "u1", Password = "secret", Group = "g1", IsEnabled = true, Level = UserLevel.User };
            private PolicyValidator policyValidator;

            public UsersModule(IDependencyContainer container) { }

            public (string Name, string Password) Typed { get; set; }
            public string LoggedInUserName { get; private set; }
            public string LoggedInIdentityName => LoggedInUserName;
            public string LoggedInUserId { get; private set; }
            public bool IsSessionSupported => false;
            public bool IsDelegated => false;
            public event EventHandler<UserStateChangedEventArgs> UserStateChanged;

            public bool Init() => true;
            public void ApplySecurityOptions(ISecurityOptions securityOptions) { }
            public void SetPolicyValidator(PolicyValidator validator) => policyValidator = validator;

            public Task<bool> LogIn(bool logInAsAnonymous, bool requestOnly = false)
            {
                if (Typed.Name != user.UserName || Typed.Password != user.Password || user.IsLocked)
                {
                    UserStateChanged?.Invoke(this, new UserStateChangedEventArgs(Typed.Name, user.UserId, SessionChangedState.LogInFailed, user.IsLocked ? "Account locked." : "Wrong password."));
                    return Task.FromResult(false);
                }

                if (!policyValidator(user.UserName, user.UserId))
                    return Task.FromResult(false);
                LoggedInUserName = user.UserName;
                LoggedInUserId = user.UserId;
                UserStateChanged?.Invoke(this, new UserStateChangedEventArgs(user.UserName, user.UserId, SessionChangedState.LoggedInToSession, null));
                return Task.FromResult(true);
            }

            public Task<bool> LogOut() => Task.FromResult(true);
            public void ResetLogOutTimeOutTimer() { }
            public bool ValidateState() => true;
            public bool Authenticate(string username, string password) => username == user.UserName && password == user.Password;
            public bool IsPasswordExpired(string identityName) => false;
            public void Dispose() { }

            public bool PasswordValidation => false;
            public bool ExplicitAuthentication => true;
            public bool CanCreateUsers => false;
            public string UserDomainName => string.Empty;
            public string AnonymousUserName => null;
            public SecurityLevels ConsoleAccess => SecurityLevels.SecurityAdministrator;
            public void Init(UserManagementSettings settings) { }
            public void ReloadData(bool authenticate = false, Action<DataLoadSummary> onReloaded = null) { }
            public void ReadConfig() { }
            public IEnumerable<IUserSettings> GetUsers() => new[] { user };
            public IUserSettings GetUserSettings(string userId) => userId == user.UserId ? user : null;
            public ISecurityIdentity FindSystemIdentity(string identityName) => null;
            public string ValidateUser(IUserSettings settings) => null;
            public void AddUser(IUserSettings settings) { }
            public void RenameUser(string oldName, IUserSettings settings) { }
            public void UpdateUser(string userId, IUserSettings updatedSettings) { if (userId == user.UserId) user.FullName = updatedSettings.FullName; }
            public void SetUserPassword(string userId, string oldPassword, string newPassword) { }
            public void SetUserEnabledState(string userId, bool state) { }
            public void SetUserLockedState(string userId, bool state) => user.IsLocked = state;
            public void SetUserLoginSummary(string userId, string message) => user.LastLoginAttempt = message;
        }
    }
}
