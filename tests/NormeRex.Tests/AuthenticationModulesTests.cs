namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using NormeRex.Desktop.Configuration;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security.Common;
    using NormeRex.Security.Common.AD;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using NormeRex.Security.Files;
    using NormeRex.Security.SecurityManagement;
    using NormeRex.Security.XmlAuthentication;
    using Xunit;

    /// <summary>
    /// The authentication modules the security configuration names (SystemConfigurationWriter takes them from
    /// SecuritySettings): WindowsAuthentication, WindowsGroupAuthentication and DelegatedAuthentication,
    /// on SimpleXmlAuthentication, loaded by SecurityManagerFactory from the one library. Windows' account
    /// store (directory services, LogonUser) and the synchronisation service (a Windows service) do not run under Mono:
    /// they are given here, as are the log-in dialog (WPF) the user types into and, empty, the message boxes (WPF).
    /// </summary>
    public class AuthenticationModulesTests : IDisposable
    {
        private const string AnnaId = "S-1-5-21-1001";
        private const string Group = "NormeRexDesktopUsers";

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexAuthModules" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly DependencyContainer container = new DependencyContainer();
        private readonly TypingDialog dialog = new TypingDialog();
        private readonly ConfigurationFilesGateway gateway;
        private SecurityManager manager;

        public AuthenticationModulesTests()
        {
            container.RegisterSingleton<ILog, Log>();
            var log = container.Resolve<ILog>();
            gateway = new ConfigurationFilesGateway(ProtectedFolder.Create(new DiskFileSystem(log).GetFolder(folder)), log);
            container.RegisterInstance<IConfigurationFilesGateway>(gateway);
            container.RegisterSingleton<IPrimitiveStorage, RegistryStorage>();
            container.RegisterSingleton<IPlugInFactory, NormeRex.Factory.PlugInFactory>();
            container.RegisterInstance<IAuthenticationDialog>(dialog);
            container.RegisterFactory<IMessageBoxManager>(_ => null);

            // Windows: anna (password "secret") is a local account in the desktop users' group
            var anna = UserProperties.Complete(AnnaId, "anna", Environment.MachineName, "Anna Berg", false);
            var group = UserProperties.Limited("S-1-5-32-1002", Group, Environment.MachineName);
            container.RegisterInstance(Fake<IWindowsAccounts>(
                ("GetCurrentUser", _ => anna),
                ("FindIdentity", a => Identity.GetUserName((string)a[0]) == "anna" ? anna : null),
                ("GetOrCreateLocalGroup", a => (string)a[0] == Group ? group : null),
                ("GroupContains", a => a[0] == group && a[1] == anna)));
            container.RegisterInstance(Fake<IAccountAuthentication>(
                ("AuthenticateUser", a => (string)a[1] == "anna" && (string)a[2] == "secret" ? LogonResult.Success : LogonResult.Error("The user name or password is incorrect."))));
            container.RegisterInstance(Fake<IWinUsers>());
            container.RegisterInstance(Fake<IImpersonation>());
            // The synchronisation service: nobody is logged in this Windows session yet
            container.RegisterInstance(Fake<IAuthenticationControl>(("RegisterController", _ => new UserState(null, null, false))));
            container.RegisterInstance(Fake<IAuthenticationService>(("RegisterClient", _ => new UserState(null, null, false))));

            gateway.WriteUsersConfiguration(new Users
            {
                WindowsGroup = Group,
                User = new[] { new UsersUser { UserName = @".\anna", UserId = AnnaId, FullName = "Anna Berg", Enabled = true, Group = "g1", Level = UserLevel.User } },
            });
            gateway.WriteAuthorisationGroups(new AuthorisationGroups
            {
                Group = new[]
                {
                    new AuthorisationGroupsGroup
                    {
                        Id = "g1", Name = "Analysts",
                        Definition = new[] { new AuthorisationGroupsGroupDefinition { Id = "Protocol", Operation = new[] { new AuthorisationGroupsGroupDefinitionOperation { Id = "Delete", Value = true } } } },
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
                        Operation = new[] { new AuthorisationDefinitionsDefinitionOperation { Id = "Delete", Name = "Delete" } },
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

        /// <summary> The security configuration as SystemConfigurationWriter writes its authentication and log keys. </summary>
        private void WriteSystemConfiguration(AuthenticationMethod method, bool synchronizeProcesses = false)
        {
            var configuration = new configuration();
            configuration.CreateOrUpdate("AuthenticationAssembly", SecuritySettings.AuthenticationPlugins[method].AssemblyName);
            configuration.CreateOrUpdate("AuthenticationClass", SecuritySettings.AuthenticationPlugins[method].ClassName);
            if (synchronizeProcesses)
            {
                configuration.CreateOrUpdate("DelegatedAuthenticationAssembly", SecuritySettings.DelegatedAuthenticationPlugin.AssemblyName);
                configuration.CreateOrUpdate("DelegatedAuthenticationClass", SecuritySettings.DelegatedAuthenticationPlugin.ClassName);
                configuration.CreateOrUpdate("SynchronizeMultipleProcesses", $"{true}");
            }

            configuration.CreateOrUpdate("UseAutologinAccount", $"{false}");
            // Kept from the default configuration the writer starts from
            configuration.CreateOrUpdate("FailedLoginAttemptsCount", "3");
            configuration.CreateOrUpdate("AuthorisationAssembly", "NormeRex");
            configuration.CreateOrUpdate("AuthorisationClass", "NormeRex.Security.Authorisation.SimpleXmlAuthorisation");
            configuration.CreateOrUpdate("LogInLogAssembly", SecuritySettings.LoginLoggingPlugins[LoggingMethod.SQLite].AssemblyName);
            configuration.CreateOrUpdate("LogInLogClass", SecuritySettings.LoginLoggingPlugins[LoggingMethod.SQLite].ClassName);
            configuration.CreateOrUpdate("LogInLogXmlFilePath", Path.Combine(folder, "LoginLog.logdb"));
            configuration.CreateOrUpdate("LoginLogFileInitFrequency", "Month");
            configuration.CreateOrUpdate("AuditTrailAssembly", SecuritySettings.AuditLoggingPlugins[LoggingMethod.SQLite].AssemblyName);
            configuration.CreateOrUpdate("AuditTrailClass", SecuritySettings.AuditLoggingPlugins[LoggingMethod.SQLite].ClassName);
            configuration.CreateOrUpdate("AuditTrailXmlFilePath", Path.Combine(folder, "AuditTrail.logdb"));
            configuration.CreateOrUpdate("AuditTrailFileInitFrequency", "Month");
            gateway.WriteSystemConfiguration(configuration);
        }

        private SecurityManager Create(AuthenticationMethod method, bool synchronizeProcesses = false)
        {
            WriteSystemConfiguration(method, synchronizeProcesses);
            var context = new ApplicationContextFactory(new ApplicationConfiguration("Analysis"), () => true).Create();
            container.RegisterInstance(context);
            manager = container.Resolve<SecurityManagerFactory>().Create(context);
            return manager;
        }

        private List<string> LoginLog() =>
            container.Resolve<ILogInLog>().EnumerateRecords(r => r.UserId == AnnaId).Select(r => r.ToCSV()).ToList();

        [Theory]
        [InlineData("Windows", false, "NormeRex.Security.WindowsAuthentication.WindowsAuthentication")]
        [InlineData("MAD", false, "NormeRex.Security.WindowsGroupAuthentication.WindowsGroupAuthentication")]
        [InlineData("MAD", true, "NormeRex.Security.XmlAuthentication.DelegatedAuthentication")]
        public void ModulesTheConfigurationNamesAreLoadedByTheSecurityManagerFactory(string methodName, bool synchronizeProcesses, string authenticationClass)
        {
            var method = (AuthenticationMethod)Enum.Parse(typeof(AuthenticationMethod), methodName);
            Create(method, synchronizeProcesses);

            Assert.Equal(SecuritySettings.AuthenticationPlugins[method].ClassName, container.Resolve<IUserManagement>().GetType().FullName);
            Assert.Equal(authenticationClass, container.Resolve<IAuthentication>().GetType().FullName);
            Assert.Equal(synchronizeProcesses, container.Resolve<IAuthentication>().IsDelegated);
        }

        [Fact]
        public void TheModuleStartsOnAThreadThatWaitsForItsStart()
        {
            // A UI thread's context: what is posted to it runs only once the thread is free again
            Exception failure = null;
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WaitingThreadContext());
                try { Create(AuthenticationMethod.MAD); }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            thread.Start();

            Assert.True(thread.Join(TimeSpan.FromSeconds(30)));
            Assert.Null(failure);
        }

        [Fact]
        public async Task WindowsGroupLogInRefusesAWrongPasswordAndLogsTheUserInWithTheRightOne()
        {
            var securityManager = Create(AuthenticationMethod.MAD);

            dialog.Typed = new UserCredentials("anna", "guess");
            Assert.False(await securityManager.LogIn());
            Assert.False(securityManager.IsLoggedIn);
            Assert.Equal("The user name or password is incorrect.", dialog.Errors.Single());
            Assert.EndsWith($",{AnnaId},LogIn,False,The user name or password is incorrect.", Assert.Single(LoginLog()));

            dialog.Typed = new UserCredentials("anna", "secret");
            Assert.True(await securityManager.LogIn());
            Assert.Equal("anna", securityManager.LoggedInUserName);
            Assert.True(securityManager.CanUserPerformOperation("Protocol", "Delete"));
        }

        [Fact]
        public async Task WindowsLogInTakesTheCurrentWindowsAccountWithoutADialog()
        {
            var securityManager = Create(AuthenticationMethod.Windows);

            Assert.True(await securityManager.LogIn());
            Assert.Equal("anna", securityManager.LoggedInUserName);
            Assert.Equal(AnnaId, securityManager.LoggedInUserId);
            Assert.Empty(dialog.Errors);
            Assert.True(securityManager.CanUserPerformOperation("Protocol", "Delete"));
        }

        [Fact]
        public async Task WindowsGroupLogInRefusesAUserTheUsersFileHoldsLocked()
        {
            var users = gateway.ReadUsersConfiguration();
            users.User[0].Locked = true;
            gateway.WriteUsersConfiguration(users);
            var securityManager = Create(AuthenticationMethod.MAD);

            dialog.Typed = new UserCredentials("anna", "secret");
            Assert.False(await securityManager.LogIn());
            Assert.False(securityManager.IsLoggedIn);
            Assert.Equal("Your account is locked. Please contact your system administrator.", dialog.Errors.Single());
        }

        [Fact]
        public void AUsersBuildReadsItsOwnCredentialsWhileAnotherBuildWaitsForIt()
        {
            var users = new HeldUsersGateway(container.Resolve<ILog>());
            var first = new Thread(() => users.Build(new UserCredentials("anna", "secret"))) { IsBackground = true };
            first.Start();
            Assert.True(users.Building.Wait(TimeSpan.FromSeconds(30)));

            // The second build waits for the first one to end
            var second = new Thread(() => users.Build(new UserCredentials("bert", "other"))) { IsBackground = true };
            second.Start();
            Assert.True(SpinWait.SpinUntil(() => (second.ThreadState & ThreadState.WaitSleepJoin) != 0, TimeSpan.FromSeconds(30)));
            users.Release.Set();

            Assert.True(first.Join(TimeSpan.FromSeconds(30)) && second.Join(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { "anna", "bert" }, users.Read);
        }

        private sealed class WaitingThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) { }
        }

        /// <summary> A users gateway whose first build holds until released; each build notes the user name of the credentials it reads. </summary>
        private sealed class HeldUsersGateway : UsersGatewayBase
        {
            public HeldUsersGateway(ILog log) : base(Fake<IWindowsAccounts>(), Fake<IWinUsers>(), log) { }

            public ManualResetEventSlim Building { get; } = new ManualResetEventSlim();
            public ManualResetEventSlim Release { get; } = new ManualResetEventSlim();
            public List<string> Read { get; } = new List<string>();

            protected override UsersInternalBuildResult BuildUsers()
            {
                Building.Set();
                Release.Wait();
                Read.Add(Credentials?.UserName);
                return new UsersInternalBuildResult(new UserBuildResult[0], true, false);
            }

            public override UsersUser FetchUser(string identityName, UserCredentials? credentials) => null;
        }

        /// <summary> The log-in dialog: the user types the credentials, which the module's validator checks. </summary>
        private sealed class TypingDialog : IAuthenticationDialog
        {
            public UserCredentials Typed { get; set; }
            public List<string> Errors { get; } = new List<string>();
            public bool IsDialogDisplayed => false;
            public event EventHandler<AuthenticationResult> AuthenticationCompleted;

            public void DisplayAuthenticationDialog(AuthenticationValidator validator, AuthenticationDialogConfig config) =>
                AuthenticationCompleted?.Invoke(this, validator(Typed));

            public void DisplayError(string errorMessage, string title) => Errors.Add(errorMessage);
            public void DisplayError(string errorMessage) => Errors.Add(errorMessage);
            public void ShowCurrentAuthenticationDialog() { }
        }

        /// <summary>
        /// A stand-in for a Windows service: members answer their type's default unless given. It also passes for the
        /// WCF channel (ICommunicationObject) a service client is.
        /// </summary>
        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
        {
            return (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy, IRemotingTypeInfo
        {
            private readonly Type type;
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type)
            {
                this.type = type;
                this.answers = answers;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o) => fromType.IsAssignableFrom(type) || fromType == typeof(ICommunicationObject);

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args.ToArray();
                var result = answers.TryGetValue(method.Name, out var answer)
                    ? answer(args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
