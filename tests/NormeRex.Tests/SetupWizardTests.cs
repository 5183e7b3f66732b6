namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Security.Configuration;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.IO;
    using NormeRex.Security.Data.Interfaces;
    using Xunit;

    /// <summary>
    /// The Security Setup Wizard beneath its screens: its "/disable" command line (CommandLineConfigurator
    /// over Configurator, resolved from the wizard's container: NormeRexDesktopContainer with
    /// RegisterSecurityTypes) and the manager folder's configurator beneath it, on a temporary manager folder, the registry
    /// settings (the security Registry) on a machine registry of the test's. The Windows accounts and the folders' access rules are
    /// Windows' own: they stand in. The wizard's classes are internal to the library: reached by their names.
    /// </summary>
    [Collection("log4net")]
    public class SetupWizardTests : IDisposable
    {
        private static readonly Assembly Library = typeof(Configurator).Assembly;

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSetupWizard" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly string managerFolder;

        public SetupWizardTests()
        {
            managerFolder = Directory.CreateDirectory(Path.Combine(folder, "Manager")).FullName;
            File.WriteAllText(Path.Combine(managerFolder, "Users.xml"), "<Users />");
            Directory.CreateDirectory(Path.Combine(managerFolder, "Logs"));
            File.WriteAllText(Path.Combine(managerFolder, "Logs", "AuditTrailMasterFile.xml"), "<AuditTrail />");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary> The wizard's container on the manager folder, with the accounts, access rules and assay data standing in. </summary>
        private static IDependencyContainer Container(string managerFolder)
        {
            var container = new NormeRexDesktopContainer().RegisterSecurityTypes();
            container.RegisterInstance(StandIn.Of<IWindowsAccounts>());
            container.RegisterInstance(StandIn.Of<IFileSystem>());
            // The desktop's assay data (its class names WPF types, which Mono cannot load)
            container.RegisterInstance(StandIn.Of<IAssayData>());
            var visitor = Library.GetType("App.FolderSecurity.IFileSystemVisitor", true);
            container.RegisterInstance(visitor, new StandIn(visitor).GetTransparentProxy());
            container.RegisterInstance<IConfigurationLocation>(new ManagerLocation(new DiskFileSystem(new Log()).GetFolder(managerFolder)));
            return container;
        }

        private static object Resolve(IDependencyContainer container, string typeName)
        {
            var resolve = typeof(IDependencyContainer).GetMethod(nameof(IDependencyContainer.Resolve), Type.EmptyTypes);
            return resolve.MakeGenericMethod(Library.GetType(typeName, true)).Invoke(container, null);
        }

        private static Exception Call(object target, string method, params object[] args)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
                return null;
            }
            catch (TargetInvocationException exception)
            {
                return exception.InnerException;
            }
        }

        private string[] ManagerFiles()
        {
            return Directory.GetFiles(managerFolder, "*", SearchOption.AllDirectories).Select(f => f.Substring(managerFolder.Length)).OrderBy(f => f).ToArray();
        }


        [Fact]
        public void DisableStopsTheSyncServiceBeforeAnyChange()
        {
            // As the launcher hands the wizard's arguments on. Mono has no service manager, so the sync service
            // cannot be stopped: the configurator stops there, with nothing disabled yet.
            var disabled = RegistryDomain.Run(Path.Combine(folder, "registry"), (CommandLine commandLine) => commandLine.DisableIfRequested(managerFolder, "/DISABLE"));

            Assert.Equal("Failed to stop the authentication service. Try doing it manually or contact support.", disabled.Error);
            Assert.True(disabled.IsEnabled);
            Assert.Equal(2, ManagerFiles().Length);
        }

        /// <summary> The wizard's CommandLineConfigurator, with the security Registry on the test's machine registry. </summary>
        public class CommandLine : MarshalByRefObject
        {
            /// <summary> Its error, and whether security is still enabled (as the Setup Wizard stored it before). </summary>
            public (string Error, bool IsEnabled) DisableIfRequested(string managerFolder, params string[] args)
            {
                using (var container = (IDisposable)Container(managerFolder))
                {
                    var registry = ((IDependencyContainer)container).Resolve<IRegistrySettings>();
                    registry.IsEnabled = true;
                    var error = Call(Resolve((IDependencyContainer)container, "SecuritySetup.CommandLineConfigurator"), "DisableIfRequested", (object)args);
                    return (error?.Message, registry.IsEnabled);
                }
            }
        }

        [Fact]
        public void DisableWithDeletingTheDataRemovesTheManagerFolder()
        {
            using (var container = (IDisposable)Container(managerFolder))
            {
                var managerConfigurator = Resolve((IDependencyContainer)container, "App.FolderSecurity.SecurityConfigurator");

                var error = Call(managerConfigurator, "Configure", new SecurityConfiguration { Enable = false, DeleteExistingDataOnDisable = true });

                Assert.Null(error);
                Assert.False(Directory.Exists(managerFolder));
            }
        }

        [Fact]
        public void ManagerFolderIsRestoredFromItsBackupWhenEnablingFails()
        {
            File.WriteAllText(Path.Combine(managerFolder, "Users.xml"), "<Users LocalSysAdmin=\"PC\\anna\" />");
            using (var container = (IDisposable)Container(managerFolder))
            {
                var managerConfigurator = Resolve((IDependencyContainer)container, "App.FolderSecurity.SecurityConfigurator");
                var configuration = new SecurityConfiguration { Enable = true };
                // No authentication module stands for the delegated (user list) method: writing the new files fails
                configuration.Authentication.Method = AuthenticationMethod.DelegatedAuthentication;

                var error = Call(managerConfigurator, "Configure", configuration);

                Assert.NotNull(error);
                Assert.Equal(new[] { "/Logs/AuditTrailMasterFile.xml", "/Users.xml" }, ManagerFiles().Select(f => f.Replace('\\', '/')));
                Assert.Equal("<Users LocalSysAdmin=\"PC\\anna\" />", File.ReadAllText(Path.Combine(managerFolder, "Users.xml")));
            }
        }

        [Fact]
        public void ProtectorFailsOnCloseWhenItsAccessRulesCannotBeWritten()
        {
            // A file's protector whose file is gone before its rules are written (made without its constructor: Mono
            // cannot read access rules)
            var type = Library.GetType("App.FolderSecurity.FileProtector", true);
            var protector = (IDisposable)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            foreach (var (field, value) in new (string, object)[] { ("fileSystemInfo", new FileInfo(Path.Combine(folder, "Gone.xml"))), ("security", new System.Security.AccessControl.FileSecurity()), ("log", new Log()) })
                type.BaseType.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(protector, value);

            Assert.ThrowsAny<Exception>(() => protector.Dispose());
        }

        private string[] Summary(SecurityConfiguration configuration, bool protectedFolderExists)
        {
            var protectedFolder = ProtectedFolder.Create(new DiskFileSystem(new Log()).GetFolder(protectedFolderExists ? managerFolder : Path.Combine(folder, "None")));
            var builder = Activator.CreateInstance(Library.GetType("SecuritySetup.SecuritySummaryBuilder", true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { protectedFolder }, null);
            return (string[])builder.GetType().GetMethod("GetSummaryLines").Invoke(builder, new object[] { configuration });
        }

        [Fact]
        public void SummaryOfTheNormeRexLogInListsTheRoutineAccountAndUserGroup()
        {
            var configuration = new SecurityConfiguration { Enable = true };
            configuration.Administrators.Primary = @"PC\anna";
            configuration.Authentication.Method = AuthenticationMethod.MAD;
            configuration.Authentication.RoutineAccount = "LabUser";
            configuration.Authentication.Group = "Lab Users";
            configuration.Authentication.Context = AuthenticationContext.All;
            configuration.Authentication.DomainName = "LAB";
            configuration.DataCertification.Method = NormeRex.PlugIns.Interfaces.DataCertificationMethod.SHA256;

            Assert.Equal(new[]
            {
                "Enhanced Security: On",
                @"Administrator: PC\anna",
                "Authentication Method: NormeRex Desktop Log In",
                "Windows Log In Account: LabUser",
                @"Assay Data Folder: User's own folder (My Documents\NormeRex)",
                "Authentication Context: Local Machine, Domain: LAB",
                "User Group: Lab Users",
                "Approved Import Folder: No",
                "Enable Electronic Signatures: No",
                "Data Certification Method: SHA256 Hash",
            }, Summary(configuration, protectedFolderExists: false));
        }

        [Fact]
        public void SummaryOfDisablingSaysWhetherTheConfigurationFilesAreKept()
        {
            var configuration = new SecurityConfiguration { Enable = false, DeleteExistingDataOnDisable = true };

            Assert.Equal(new[] { "Enhanced Security: Off", "Keep Configuration Files: No" }, Summary(configuration, protectedFolderExists: true));
        }

        [Fact]
        public void WizardStateTakesTheChosenSourcesIntoTheConfigurationBeingBuilt()
        {
            var state = Activator.CreateInstance(Library.GetType("SecuritySetup.SecurityConfigurationState", true), true);
            var imported = new SecurityConfiguration { Enable = true };
            imported.Authentication.Method = AuthenticationMethod.MAD;
            imported.Authentication.RoutineAccount = "LabUser";
            imported.Logs.Method = NormeRex.Security.Data.Models.LoggingMethod.SQLite;
            state.GetType().GetProperty("Imported").SetValue(state, imported);
            var wizardStep = Library.GetType("SecuritySetup.WizardStep", true);

            // As the restore step does with a backup read (Final), then the logs step choosing no logs (Initial)
            Assert.Null(Call(state, "ApplyConfigurationSource", Enum.Parse(wizardStep, "Final")));
            Assert.Null(Call(state, "ApplyLogsSource", Enum.Parse(wizardStep, "Initial")));
            // No current configuration was read: choosing it fails
            Assert.IsType<ArgumentException>(Call(state, "ApplyConfigurationSource", Enum.Parse(wizardStep, "Middle")));

            var configuration = (SecurityConfiguration)state.GetType().GetProperty("Configuration").GetValue(state);
            Assert.Equal("LabUser", configuration.Authentication.RoutineAccount);
            Assert.Equal(NormeRex.Security.Data.Models.LoggingMethod.Xml, configuration.Logs.Method);
            Assert.False((bool)state.GetType().GetMethod("HasAnyLogs").Invoke(state, null));
        }

        private sealed class ManagerLocation : IConfigurationLocation
        {
            public ManagerLocation(IFolder folder)
            {
                ManagerFolder = folder;
            }

            public IFolder ManagerFolder { get; }
        }

        /// <summary>
        /// Stands in for an interface: a property keeps what is set, a call answering an interface answers a stand-in of
        /// it (an empty sequence for an enumerable), any other call the default value.
        /// </summary>
        private sealed class StandIn : RealProxy
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public StandIn(Type type) : base(type)
            {
            }

            public static T Of<T>()
            {
                return (T)new StandIn(typeof(T)).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var type = method.ReturnType;
                object result = null;
                if (method.Name.StartsWith("set_"))
                    values[method.Name.Substring(4)] = call.Args[0];
                else if (method.Name.StartsWith("get_") && values.TryGetValue(method.Name.Substring(4), out var value))
                    result = value;
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    result = Array.CreateInstance(type.GetGenericArguments()[0], 0);
                else if (type.IsInterface)
                    result = new StandIn(type).GetTransparentProxy();
                else if (type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
