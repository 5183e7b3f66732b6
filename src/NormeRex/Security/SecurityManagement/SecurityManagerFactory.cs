/*
 * Builds a SecurityManager by loading and initialising its plug-in modules in a fixed order, under
 * a machine-wide named mutex so that only one process initialises at a time. Create reads the
 * system configuration and security options, then sets up authentication, authorisation, login log
 * and audit trail. Each plug-in is created by the plug-in factory from an assembly and class name
 * read from the configuration. It is then registered in the shared dependency container under its
 * interface type. Any failure is logged and rethrown as SecurityManagerException, and a release of
 * the mutex is attempted on every path.
 */
using System;
using System.Threading;
using NormeRex.Common;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Security;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.SecurityManagement
{
    public class SecurityManagerFactory
    {
        private readonly IDependencyContainer container;
        private readonly IPrimitiveStorage storage;

        public SecurityManagerFactory(IDependencyContainer container)
        {
            this.container = container ?? throw new ArgumentNullException("container");
            storage = Container.Resolve<IPrimitiveStorage>();
            // Registered as a singleton because the securityOptionsManagement property resolves
            // from the container on every access. This way each access yields the same instance,
            // the one that authentication setup later initialises with password validation.
            Container.RegisterSingleton<ISecurityOptionsManagement, SecurityOptionsManagement>();
        }

        private IDependencyContainer Container { get { return container; } }
        private ISecurityOptionsManagement securityOptionsManagement { get { return Container.Resolve<ISecurityOptionsManagement>(); } }
        private IPlugInFactory plugInFactory { get { return Container.Resolve<IPlugInFactory>(); } }
        private IPrimitiveStorage PrimitiveStorage { get { return storage; } }
        private IPrimitiveLocation SecurityMADStorage { get { return PrimitiveStorage.Machine.MAD.Security; } }

        public SecurityManager Create(IApplicationContext context)
        {
            // A named mutex is shared by all processes on the machine, so processes that build a
            // SecurityManager at the same time run one after the other.
            var securityMutex = new Mutex(false, @"{2403D81B-BB43-4D4E-9409-5D2AC7B5FEE2SecurityManager}");

            try
            {
                // A timeout makes this exception be thrown, caught below and rethrown as
                // SecurityManagerException; the finally block still runs the release.
                if (!GetSecurityMutex(securityMutex)) throw new Exception(@"Another instance of SecurityManager is initializing...");

                //1. Read configuration
                var configurationGateway = Container.Resolve<IConfigurationFilesGateway>();
                var configuration = configurationGateway.ReadSystemConfiguration();
                var securityOptions = securityOptionsManagement.GetOptions();

                //------------------------
                //2. Create the other modules:
                //------------------------
                bool synchronizeProcesses = securityOptions.SynchronizeMultipleProcesses;
                // Delegated authentication is considered only in a process that is not the
                // controller and whose options ask to synchronise multiple processes; with
                // IsController true this is false whatever the option says.
                bool synchronizeAccessControl = !context.IsController && synchronizeProcesses;

                //a. Authentication module
                InitializeAuthenticationModules(configuration, synchronizeAccessControl, context.IsManagement, securityOptions);

                //b. Authorisation module
                InitializeAuthorisationModule(configuration);

                //c. LogInLog module
                InitializeLoginLogModule(configuration);

                //d. AuditTrail
                InitializeAuditTrailModule(configuration);

                // Reached only after all four modules have been registered in the container that
                // is handed to the new SecurityManager.
                return new SecurityManager(Container, context.IsAutologinAllowed);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to initialize the SecurityManager instance.", exception);
                // Only the inner exception's message is kept in the new exception; the full
                // exception goes to the log above.
                throw new SecurityManagerException("Failed to initialize the SecurityManager instance. " + exception.Message);
            }
            finally
            {
                ReleaseSecurityMutex(securityMutex);
            }
        }

        private static bool GetSecurityMutex(Mutex securityMutex)
        {
            Logger.Debug(@"Acquiring the SecurityManager mutex...", "Spookie");

            try
            {
                // Waits at most 120000 ms, that is two minutes; false means the time ran out
                // without gaining ownership.
                return securityMutex.WaitOne(120000);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex means its previous owner ended without releasing it; the wait
                // still grants ownership to this thread, so it counts as acquired.
                return true;
            }
        }

        private static void ReleaseSecurityMutex(Mutex securityMutex)
        {
            Logger.Debug(@"Releasing the SecurityManager mutex...", "Spookie");

            try
            {
                // If the wait timed out, this thread does not own the mutex and ReleaseMutex
                // throws; that failure is only logged as a warning, so the outcome of Create is
                // kept.
                securityMutex.ReleaseMutex();
            }
            catch (Exception exception)
            {
                Logger.Warn("Failed to release the securityMutex.", exception);
            }
        }

        private void InitializeAuthenticationModules
        (
            configuration configuration,
            bool synchronizeAccessControl,
            bool applicationIsManagement,
            ISecurityOptions securityOptions)
        {
            //Authentication assembly
            var defaultAuthenticationModuleAddress = new ModuleAddress
                (
                configuration.GetValueOrDefault("AuthenticationAssembly", string.Empty),
                configuration.GetValueOrDefault("AuthenticationClass", string.Empty)
                );

            // Without synchronisation the delegated settings are not read, and authentication
            // falls back to the default module.
            var userManagementAddress = synchronizeAccessControl
                ? GetDelegatedAuthenticationModuleAddress(configuration)
                : null;
            var authenticationModuleAddress = userManagementAddress.HasValue ? userManagementAddress.Value : defaultAuthenticationModuleAddress;

            bool useAutologin = GetUseAutologin(configuration);

            bool initializesUsers = ShouldInitializeUserList(securityOptions, applicationIsManagement);
            // The user-management module is loaded from the default address even when
            // authentication is delegated, and its PasswordValidation is handed to the options
            // management at the end.
            var userManagement = LoadUserManagementModule(
                defaultAuthenticationModuleAddress, useAutologin, initializesUsers);

            // When the two addresses match, the already loaded user-management instance is
            // registered again under IAuthentication instead of loading a second plug-in.
            // Otherwise a separate plug-in comes from the delegated address. Either way Init
            // returns the flag checked next.
            var authenticationModule = authenticationModuleAddress.Equals(defaultAuthenticationModuleAddress)
                ? RegisterInstance((IAuthentication)userManagement).Init()
                : LoadPlugIn<IAuthentication>(authenticationModuleAddress).Init();

            if (!authenticationModule) throw new Exception("Failed to initialize authentication plugin.");

            securityOptionsManagement.Initialize(userManagement.PasswordValidation);
        }

        private ModuleAddress? GetDelegatedAuthenticationModuleAddress(configuration configuration)
        {
            var assemblyName = configuration.GetValueOrDefault("DelegatedAuthenticationAssembly", string.Empty);
            var className = configuration.GetValueOrDefault("DelegatedAuthenticationClass", string.Empty);

            // An address is returned only when E() is false for both the assembly and the class
            // name; otherwise null makes the caller use the default module.
            if (!assemblyName.E() && !className.E()) return new ModuleAddress(assemblyName, className);

            return null;
        }

        private IUserManagement LoadUserManagementModule(ModuleAddress defaultAuthenticationModuleAddress, bool useAutologin, bool initializesUsers)
        {
            var module = LoadPlugIn<IUserManagement>(defaultAuthenticationModuleAddress);
            var settings = new UserManagementSettings(useAutologin, initializesUsers);
            module.Init(settings);
            return module;
        }

        private static bool GetUseAutologin(configuration configuration)
        {
            return configuration.ParseBool("UseAutologinAccount", true);
        }

        private static bool ShouldInitializeUserList(ISecurityOptions securityOptions, bool isSecurityManager)
        {
            // Refreshing on every application launch wins. Otherwise the list is refreshed only in
            // the management application with RefreshUsersOnSMLaunch set. For example, app-launch
            // false, management true, SM-launch true gives true, while false, false, true gives
            // false.
            if (!securityOptions.RefreshUsersOnAppLaunch)
                return isSecurityManager && securityOptions.RefreshUsersOnSMLaunch;

            return true;
        }

        private void InitializeAuthorisationModule(configuration configuration)
        {
            var authorisationModuleAddress = new ModuleAddress(
                configuration.GetValueOrDefault("AuthorisationAssembly", string.Empty),
                configuration.GetValueOrDefault("AuthorisationClass", string.Empty));
            // The module is registered before Initialise runs; nothing is kept here, so other code
            // reaches it through the container.
            LoadPlugIn<IAuthorisation>(authorisationModuleAddress).Initialise();
        }

        private void InitializeLoginLogModule(configuration configuration)
        {
            var logInLogModuleAddress = new ModuleAddress(
                configuration.GetValueOrDefault("LogInLogAssembly", string.Empty),
                configuration.GetValueOrDefault("LogInLogClass", string.Empty));
            string logInLogXmlFilePath = configuration.GetValueOrDefault("LogInLogXmlFilePath", string.Empty);
            // Enum.Parse throws ArgumentException on an empty or unknown name, so a missing
            // frequency setting fails the whole Create call through its catch block.
            var logFileInitFrequency = (LogFileInitFrequency)Enum.Parse(typeof(LogFileInitFrequency), configuration.GetValueOrDefault("LoginLogFileInitFrequency", string.Empty));
            var logInLog = LoadPlugIn<ILogInLog>(logInLogModuleAddress);
            logInLog.Initialise(logInLogXmlFilePath, logFileInitFrequency);
        }

        private void InitializeAuditTrailModule(configuration configuration)
        {
            var auditTrailModuleAddress = new ModuleAddress(
                configuration.GetValueOrDefault("AuditTrailAssembly", string.Empty),
                configuration.GetValueOrDefault("AuditTrailClass", string.Empty));

            string auditTrailXmlFilePath = configuration.GetValueOrDefault("AuditTrailXmlFilePath", string.Empty);
            // As with the login log, a missing or unknown frequency name makes Enum.Parse throw
            // and aborts initialisation.
            var logFileInitFrequency = (LogFileInitFrequency)Enum.Parse(typeof(LogFileInitFrequency), configuration.GetValueOrDefault("AuditTrailFileInitFrequency", string.Empty));
            var auditTrail = LoadPlugIn<IAuditTrail>(auditTrailModuleAddress);
            auditTrail.Initialise(auditTrailXmlFilePath, logFileInitFrequency);
        }

        private TModule LoadPlugIn<TModule>(ModuleAddress moduleAddress) where TModule : class
        {
            var module = plugInFactory.CreatePlugIn<TModule>(moduleAddress.AssemblyName, moduleAddress.ClassName, Container);

            return RegisterInstance(module);
        }

        private TModule RegisterInstance<TModule>(TModule module) where TModule : class
        {
            // The module is registered under the type argument, not its runtime type, so a module
            // passed as IAuthentication is found under that interface.
            Container.RegisterInstance(typeof(TModule), module);

            return module;
        }
    }
}
