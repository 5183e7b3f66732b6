namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Serialization;
    using System.Runtime.Remoting.Proxies;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.IO;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Licensing;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using Xunit;

    /// <summary>
    /// The Security Setup Wizard's steps beneath their screens: the rules each step checks, the choices it
    /// writes into the configuration being built (the wizard's SecurityConfigurationState) and the step it goes on to, as
    /// the wizard runs them from SecurityOptionsStep. The steps are made as the wizard's step factory makes them (with the
    /// container); the factory here records the step asked for. The message boxes are WPF's: none is registered (the
    /// paths tested show none). The wizard's classes are internal to the library: reached by their names.
    /// </summary>
    [Collection("log4net")]
    public class SetupWizard2Tests : IDisposable
    {
        private static readonly Assembly Library = typeof(SecurityConfiguration).Assembly;
        private static readonly Type StateType = Library.GetType("SecuritySetup.SecurityConfigurationState", true);

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NormeRexSetupWizard2" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly StepFactory steps = new StepFactory();
        private readonly object state = Activator.CreateInstance(StateType, true);

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private SecurityConfiguration Configuration => (SecurityConfiguration)StateType.GetProperty("Configuration").GetValue(state);

        /// <summary> The services the steps resolve; the protected (assay data) folder exists or not. </summary>
        private IDependencyContainer Container(bool protectedFolderExists = false)
        {
            var container = new DependencyContainer();
            container.RegisterInstance<NormeRex.PlugIns.Logging.ILog>(new Log());
            Register(container, folder, state, steps, protectedFolderExists);
            return container;
        }

        private static void Register(IDependencyContainer container, string folder, object state, StepFactory steps, bool protectedFolderExists = false)
        {
            var fileSystem = new DiskFileSystem(new Log());
            container.RegisterInstance(StateType, state);
            container.RegisterInstance<IWizardStepFactory>(steps);
            container.RegisterInstance<IFileSystem>(fileSystem);
            var protectedFolder = Path.Combine(folder, "Data");
            if (protectedFolderExists)
                Directory.CreateDirectory(protectedFolder);
            container.RegisterInstance(ProtectedFolder.Create(fileSystem.GetFolder(protectedFolder)));
            container.RegisterInstance<IConfigurationLocation>(new ManagerLocation(fileSystem.GetFolder(Path.Combine(folder, "Manager"))));
            // The licence stand-in has no feature
            container.RegisterInstance(StandIn.Of<ILicenseFeatures>());
            container.RegisterInstance(StandIn.Of<IAssayData>());
            container.RegisterInstance(StandIn.Of<IConfigurationBackup>());
            container.RegisterInstance(StandIn.Of<IWinUsers>());
            container.RegisterInstance(StandIn.Of<IWindowsAccounts>());
            container.RegisterInstance(StandIn.Of<INotificationService>());
            container.RegisterInstance(StandIn.Of<ISystemFileDialog>());
            container.RegisterFactory<IMessageBoxManager>(c => null);
        }

        private static WizardStepViewModelBase Step(IDependencyContainer container, string name)
        {
            return (WizardStepViewModelBase)Activator.CreateInstance(Library.GetType("SecuritySetup." + name, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { container }, null);
        }

        /// <summary>
        /// Sets a step's property. A step's setter ends by refreshing the Next button (UpdateCanMoveNext: WPF's
        /// CommandManager), which cannot load under Mono: what the setter does comes before it.
        /// </summary>
        private static void Set(object target, string property, object value)
        {
            try
            {
                target.GetType().GetProperty(property).SetValue(target, value);
            }
            catch (TargetInvocationException exception) when (exception.InnerException is FileNotFoundException missing && missing.Message.Contains("PresentationCore"))
            {
            }
        }

        private static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property).GetValue(target);
        }

        private static object Source(string name)
        {
            return Enum.Parse(Library.GetType("SecuritySetup.WizardStep", true), name);
        }

        /// <summary>
        /// The authentication method step (RoutineAccountStep), made by its base constructor and then its own
        /// constructor's lines one by one (each of its setters ends with the Next button's refresh, see Set).
        /// </summary>
        private WizardStepViewModelBase RoutineAccountStep(IDependencyContainer container)
        {
            var type = Library.GetType("SecuritySetup.RoutineAccountStep", true);
            var step = (WizardStepViewModelBase)FormatterServices.GetUninitializedObject(type);
            type.BaseType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IDependencyContainer) }, null).Invoke(step, new object[] { container });
            Set(step, "UseWindowsLogin", Configuration.Authentication.Method == AuthenticationMethod.Windows);
            Set(step, "RoutineAccountName", type.GetMethod("GetRoutineAccountName", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(step, null));
            type.GetMethod("AddValidationRules", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(step, null);
            return step;
        }

        [Fact]
        public void AuthenticationMethodStepStoresTheRoutineAccountOfTheNormeRexLogIn()
        {
            var step = RoutineAccountStep(Container());

            // A new configuration logs in with Windows; the NormeRex log in offers the routine account "LabUser"
            Assert.True((bool)Get(step, "UseWindowsLogin"));
            Set(step, "UseWindowsLogin", false);
            Assert.Equal("LabUser", Get(step, "RoutineAccountName"));
            Set(step, "RoutineAccountName", "Lab:User");
            Assert.Contains("Please provide a valid username", ((IDataErrorInfo)step)["RoutineAccountName"]);
            step.MoveNext();
            Assert.Empty(steps.Created);

            Set(step, "RoutineAccountName", "Lab User");
            step.MoveNext();

            Assert.Equal(AuthenticationMethod.MAD, Configuration.Authentication.Method);
            Assert.Equal("Lab User", Configuration.Authentication.RoutineAccount);
            Assert.Equal(new[] { "SharedFolderStep2" }, steps.Created);
        }

        [Fact]
        public void DroppingTheExistingDataStartsTheLogsAnewAndAsksForTheirMethod()
        {
            var current = new SecurityConfiguration { Enable = true };
            current.Logs.Method = LoggingMethod.SQLite;
            current.Options.SessionDuration = 30;
            StateType.GetProperty("Current").SetValue(state, current);
            StateType.GetMethod("ApplyConfigurationSource").Invoke(state, new[] { Source("Middle") });

            var keep = Step(Container(), "ExistingDataStep");
            keep.MoveNext();
            // Kept: the current logs (SQLite) stay, so their method is not asked for
            Assert.False(Configuration.Extended.IgnoreData);
            Assert.Equal(LoggingMethod.SQLite, Configuration.Logs.Method);
            Assert.Equal(new[] { "ApplyConfigurationStepViewModel" }, steps.Created);

            var drop = Step(Container(), "ExistingDataStep");
            Set(drop, "UseExistingData", false);
            drop.MoveNext();

            Assert.True(Configuration.Extended.IgnoreData);
            Assert.Equal(Source("Initial"), StateType.GetProperty("LogsSource").GetValue(state));
            Assert.Equal(LoggingMethod.Xml, Configuration.Logs.Method);
            Assert.Equal(300, Configuration.Options.SessionDuration);
            Assert.Equal("LoggingMethodStep", steps.Created[1]);
        }

        [Fact]
        public void RestoringABackupWithoutLogsOffersToKeepOrResetTheCurrentOnes()
        {
            var current = new SecurityConfiguration { Enable = true };
            current.Logs.Method = LoggingMethod.SQLite;
            current.Logs.AuditTrail = new AuditTrail { Entry = new[] { new AuditTrailEntry() } };
            var imported = new SecurityConfiguration { Enable = true };
            imported.Logs.Method = LoggingMethod.SQLite;
            StateType.GetProperty("Current").SetValue(state, current);
            StateType.GetProperty("Imported").SetValue(state, imported);
            StateType.GetMethod("ApplyConfigurationSource").Invoke(state, new[] { Source("Final") });
            // As the restore step asks before going on to this one
            Assert.True((bool)StateType.GetMethod("HasAnyLogs").Invoke(state, null));

            var step = Step(Container(), "RestoreLogsStep");

            Assert.StartsWith("The backup file does not contain any Audit Trail or Login Log data", (string)Get(step, "ActionText"));
            Assert.False((bool)Get(step, "CanUseImported"));
            Assert.Equal("Keep current logs", Get(step, "UseCurrentDescription"));
            Assert.Equal("Reset (replace current logs with empty logs)", Get(step, "LeaveEmptyDescription"));
            step.MoveNext();
            Assert.Empty(steps.Created);

            // Reset: the new configuration starts with empty logs, kept as XML, whose method is then asked for
            Set(step, "LeaveEmpty", true);
            step.MoveNext();

            Assert.False(Configuration.Logs.HasLogs());
            Assert.Equal(LoggingMethod.Xml, Configuration.Logs.Method);
            Assert.Equal(new[] { "LoggingMethodStep" }, steps.Created);
        }

        [Fact]
        public void SignaturesStepGoesOnByAutologinThenExistingDataThenLoggingMethod()
        {
            Configuration.Signatures.Enabled = true;
            Configuration.Authentication.Method = AuthenticationMethod.Windows;
            Configuration.Autologin.Enabled = true;
            Configuration.Autologin.AuthorizationGroup = "runandreview";
            Step(Container(protectedFolderExists: true), "SignaturesStep").MoveNext();

            Configuration.Autologin.Enabled = false;
            Step(Container(protectedFolderExists: true), "SignaturesStep").MoveNext();

            Directory.Delete(Path.Combine(folder, "Data"));
            Step(Container(), "SignaturesStep").MoveNext();
            Configuration.Logs.Method = LoggingMethod.SQLite;
            Step(Container(), "SignaturesStep").MoveNext();

            Assert.Equal(new[] { "StorageLocationStepViewModel", "ExistingDataStep", "LoggingMethodStep", "ApplyConfigurationStepViewModel" }, steps.Created);
        }

        [Fact]
        public void ApprovedImportFolderNeedsAnAbsolutePathOnlyWhenUsed()
        {
            Configuration.ApprovedImport.UseImpersonation = true;
            Configuration.ApprovedImport.Username = "importer";
            var step = Step(Container(), "ImportFolderStep");
            Set(step, "UseApprovedImportFolder", true);

            Set(step, "ImportFolder", "Import");
            Assert.Contains("Please provide a valid approved folder path", ((IDataErrorInfo)step)["ImportFolder"]);
            step.MoveNext();
            Assert.Empty(steps.Created);

            // Not used: the folder is not checked, and the stored impersonation stays as it was
            Set(step, "UseApprovedImportFolder", false);
            step.MoveNext();

            Assert.False(Configuration.ApprovedImport.Enabled);
            Assert.Equal("Import", Configuration.ApprovedImport.Folder);
            Assert.Equal("importer", Configuration.ApprovedImport.Username);
            // Without the licence's data certification feature the method is chosen in the next step
            Assert.Equal(new[] { "CertificationMethodStep" }, steps.Created);
        }

        [Fact]
        public void CertificationMethodStepOffersTheWizardsMethodsAndStoresTheChosenOne()
        {
            Configuration.DataCertification.Method = NormeRex.PlugIns.Interfaces.DataCertificationMethod.SHA256;
            var step = Step(Container(), "CertificationMethodStep");

            var methods = ((System.Collections.IEnumerable)Get(step, "CertificationMethods")).Cast<object>().ToArray();
            Assert.Equal(new[] { "None", "Verified", "Checksum" }, methods.Select(m => (string)Get(m, "Name")));
            // A method the step does not offer: the first one is chosen
            Assert.Same(methods[0], Get(step, "SelectedMethod"));
            Set(step, "SelectedMethod", methods[2]);
            step.MoveNext();

            Assert.Equal(NormeRex.PlugIns.Interfaces.DataCertificationMethod.Checksum, Configuration.DataCertification.Method);
            Assert.Equal(new[] { "ReportProtectionStep" }, steps.Created);
        }

        [Fact]
        public void ApplyingTheConfigurationReportsTheConfiguratorsFailureAndOffersBackAgain()
        {
            var applied = RegistryDomain.Run(Path.Combine(folder, "registry"), (ApplyStep step) => step.Apply(folder));

            Assert.Equal("Enhanced Security: On", applied.FirstOperation);
            Assert.Equal("Failed to apply changes: At least one administrator must be specified.", applied.Error);
            Assert.False(applied.Succeeded);
        }

        /// <summary> The wizard's last step in its container (RegisterSecurityTypes), with the security Registry on the test's machine registry. </summary>
        public class ApplyStep : MarshalByRefObject
        {
            /// <summary> The step's first operation listed, then its error and success once the Apply button's work is done. </summary>
            public (string FirstOperation, string Error, bool Succeeded) Apply(string folder)
            {
                using (var container = (IDisposable)new NormeRexDesktopContainer().RegisterSecurityTypes())
                {
                    var services = (IDependencyContainer)container;
                    Register(services, folder, Activator.CreateInstance(StateType, true), new StepFactory());
                    var visitor = Library.GetType("App.FolderSecurity.IFileSystemVisitor", true);
                    services.RegisterInstance(visitor, StandIn.Of(visitor));
                    var step = Step(services, "ApplyConfigurationStepViewModel");
                    var firstOperation = ((IEnumerable<string>)Get(step, "Operations")).First();

                    // The Apply button's work, beneath its check for open desktop windows (whose message box is WPF's: the
                    // check cannot load here). The configurator validates first: this configuration names no administrator
                    ((System.Threading.Tasks.Task)step.GetType().GetMethod("CreateConfigFolder", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(step, null)).Wait();

                    return (firstOperation, (string)Get(step, "Error"), (bool)Get(step, "ApplyConfigSuccess"));
                }
            }
        }

        private sealed class ManagerLocation : IConfigurationLocation
        {
            public ManagerLocation(IFolder folder)
            {
                ManagerFolder = folder;
            }

            public IFolder ManagerFolder { get; }
        }

        /// <summary> The wizard's step factory: records the name of the step asked for (and makes none). </summary>
        private sealed class StepFactory : IWizardStepFactory
        {
            public readonly List<string> Created = new List<string>();

            public T Create<T>() where T : IWizardStep
            {
                Created.Add(typeof(T).Name);
                return default;
            }

            public T Create<T>(Action<T> initializer) where T : IWizardStep => throw new NotSupportedException();
            public T Create<T>(Func<T> factory) where T : IWizardStep => throw new NotSupportedException();
            public IProgressStep CreateProgress(WizardOperationProcessor processor) => throw new NotSupportedException();
            public IFailureStep CreateFailure(ErrorDetails errorDetails) => throw new NotSupportedException();
            public IWarningStep CreateWarning(RichTextMessage message, Func<IWizardStep> nextStepFunc) => throw new NotSupportedException();
        }

        /// <summary>
        /// Stands in for an interface: a call answering an interface answers a stand-in of it, any other call the
        /// default value (no licence feature, no domain reached).
        /// </summary>
        private sealed class StandIn : RealProxy
        {
            private StandIn(Type type) : base(type)
            {
            }

            public static T Of<T>()
            {
                return (T)Of(typeof(T));
            }

            public static object Of(Type type)
            {
                return new StandIn(type).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = null;
                if (type.IsInterface)
                    result = new StandIn(type).GetTransparentProxy();
                else if (type.IsValueType && type != typeof(void))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
