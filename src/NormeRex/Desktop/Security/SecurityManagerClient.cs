/*
 * Wraps a lazily created SecurityManager in one client that the desktop code queries for login,
 * permissions, audit trail, signatures and configured folders. The constructor resolves its
 * services and the security configuration from the given dependency container, registers an
 * account with the environment, and defers building the manager until first use. Queries go
 * through SafeSecurityManager, which yields null when security is disabled, so they fall back to
 * false or null. Commands go through SecurityManager, which throws when no manager could be
 * loaded. Creating the manager registers an ISecurityMonitor mapping and marks the application
 * context as security-initialized; a power-mode subscription lives until Dispose or finalization.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using App.FolderSecurity;
using Microsoft.Win32;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Security;
using NormeRex.Security.Common.Exceptions;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Files;
using NormeRex.Security.Impersonation;
using NormeRex.Security.SecurityManagement;

namespace NormeRex.Desktop.Security
{
    public class SecurityManagerClient : ISecurityManagerClient, IAuthorizedOperations, ISecurityState, ISignaturesSettings, IAuthenticatedAccount, ISecurityMonitor, IDisposable
    {
        /// <summary>
        /// Set only after the manager has been disposed without error, so a dispose that throws
        /// leaves it false and a later call tries again.
        /// </summary>
        private bool _disposed;
        private readonly IDependencyContainer _container;
        /// <summary>
        /// Lazy caches whatever CreateSecurityManager returns, including null, so a failed or
        /// skipped load is not retried; an exception thrown by the factory is also cached and
        /// rethrown on each access of Value.
        /// </summary>
        private readonly Lazy<SecurityManager> _securityManagerLazy;
        private readonly IApplicationContext _applicationContext;
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly ILog _log;
        private readonly ISecureFileDialog _secureFileDialog;
        /// <summary>
        /// Built once in the constructor from the configuration, so it reflects the approved-import
        /// settings as they were at construction.
        /// </summary>
        private readonly ImpersonationAccount _approvedFolderImpersonation;
        private readonly SecurityConfiguration _configuration;

        public SecurityManagerClient(IDependencyContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            // Registers the marker only when absent, so several clients built on one container do
            // not register it twice.
            if (!Container.IsRegistered<ISecurityClientCreated>())
            {
                Container.RegisterSingleton<ISecurityClientCreated>();
            }
            _applicationContext = Container.Resolve<IApplicationContext>();
            _messageBoxManager = Container.Resolve<IMessageBoxManager>();
            _log = Container.Resolve<ILog>();
            // Passes this client to the environment before the configuration, the lazy manager and
            // the impersonation account are assigned.
            RegisterEnvironmentAccount();
            _configuration = Container.Resolve<SecurityConfiguration>();
            // Only the factory is stored here; the manager is built on the first read of
            // SecurityManager, SafeSecurityManager or Initialize.
            _securityManagerLazy = new Lazy<SecurityManager>(CreateSecurityManager);
            _secureFileDialog = new SecureFileDialog2(this);
            // Must follow the configuration assignment, because CreateApprovedFolderImpersonation
            // reads Configuration through IsEnabled.
            _approvedFolderImpersonation = CreateApprovedFolderImpersonation();
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        /// <summary>
        /// A client on its own container, made as the context menu's container makes it (the security types on the
        /// base container with the desktop licence's check; the elevated one, whose features are all on, when secure). With checkSecuritySystemStatus
        /// the security manager is loaded at once on this thread, so a system that cannot load is logged here.
        /// </summary>
        public static SecurityManagerClient CreateDefaultSecurityManagerClient(bool secure, bool checkSecuritySystemStatus)
        {
            // The secure flag chooses the elevated container over the base one; both then get the
            // application configuration and the security types.
            var container = secure ? new global::NormeRex.Security.ElevatedContainer() : new global::NormeRex.Security.Container();
            container.RegisterInstance(new ApplicationConfiguration());
            container.RegisterSecurityTypes();
            if (!secure)
            {
                // The client's application context is licensed by the desktop licence's Enhanced Security feature,
                // as the desktop's containers register it.
                container.RegisterSingleton<global::NormeRex.PlugIns.Licensing.FeatureCollection>();
                container.RegisterSingleton<global::NormeRex.Desktop.Licensing.IClientLicensingConfiguration, global::NormeRex.Desktop.Licensing.MADLicensingDefaultConfiguration>();
                container.RegisterSingleton<global::NormeRex.Desktop.Licensing.IClientLicensingManagement, global::NormeRex.Desktop.Licensing.ClientLicensingManagement>();
                container.RegisterSingleton<global::NormeRex.PlugIns.Saam.ISaamProvider, global::NormeRex.Desktop.Saam.SaamProvider>();
                container.RegisterSingleton<global::NormeRex.PlugIns.Licensing.ILicenseFeatures, global::NormeRex.Desktop.Licensing.NormeRexDesktopLicenseOperator>();
                // The lambda resolves the licence operator at each call, not when it is
                // registered.
                container.RegisterInstance<IsFeatureEnabledDelegate>(() => container.Resolve<global::NormeRex.PlugIns.Licensing.ILicenseFeatures>().HasFeature(global::NormeRex.PlugIns.Licensing.Features.EnhancedSecurity));
            }
            var client = new SecurityManagerClient(container);
            if (checkSecuritySystemStatus)
            {
                // Dispatcher.CurrentDispatcher is this thread's dispatcher, so Initialize runs the
                // load synchronously here.
                client.Initialize(Dispatcher.CurrentDispatcher);
            }
            return client;
        }

        private IDependencyContainer Container => _container;

        private SecurityManager SecurityManager
        {
            get
            {
                // A null value means security is disabled, MAD.config is missing or loading
                // failed; all three surface as this exception. Reading Value here runs
                // CreateSecurityManager even when security is disabled.
                if (_securityManagerLazy.Value == null)
                {
                    throw new SecurityManagerLoadException("Security management could not be initialized. Please contact support for assistance.");
                }
                return _securityManagerLazy.Value;
            }
        }

        /// <summary>
        /// While security is enabled, the first read triggers the load; it can still return null
        /// after a failed load, hence the null-conditional uses below.
        /// </summary>
        private SecurityManager SafeSecurityManager => IsEnabled ? _securityManagerLazy.Value : null;

        private IApplicationContext ApplicationContext => _applicationContext;

        private IMessageBoxManager MessageBoxManager => _messageBoxManager;

        private ILog Log => _log;

        private ISystemContext SystemContext => Container.Resolve<ISystemContext>();
        private bool IsAutologinAllowed => ApplicationContext.IsAutologinAllowed;

        public bool IsEnabled => Configuration.Enable;
        public bool IsLicensed => ApplicationContext.IsLicensed;

        public bool ExplicitAuthentication => SafeSecurityManager?.ExplicitAuthentication ?? false;
        public bool IsLoggedInAnonymous => SafeSecurityManager?.IsLoggedInAnonymous ?? false;

        /// <summary>
        /// Needs the configuration flag, explicit authentication and the manager's own permission
        /// together; any one false gives false.
        /// </summary>
        public bool IsAnonymousAllowed => IsEnabled && ExplicitAuthentication && SafeSecurityManager?.IsAnonymousAllowed == true;

        public bool IsSessionSupported => SafeSecurityManager?.IsSessionSupported ?? false;

        public bool UseElectronicSignatures => IsEnabled && Configuration.Signatures.Enabled;
        public bool SignatureRequiresSignerToRemainValid => UseElectronicSignatures && Configuration.Signatures.SignatureRequiresSignerToRemainValid;
        public DataCertificationMethod DataCertificationMethod => Configuration.DataCertification.Method;
        public ISecureFileDialog SecureFileDialog => _secureFileDialog;
        /// <summary>
        /// Null when approved import is disabled, even if a folder is configured.
        /// </summary>
        public string ApprovedImportFolder => Configuration.ApprovedImport.Enabled ? Configuration.ApprovedImport.Folder : null;
        public ImpersonationAccount ApprovedFolderImpersonation => _approvedFolderImpersonation;

        private SecurityConfiguration Configuration => _configuration;

        private void RegisterEnvironmentAccount()
        {
            if (!Container.IsRegistered<IEnvironment>())
                return;

            Container.Resolve<IEnvironment>().RegisterAccount(new SecurityAccount(this));
        }

        private ImpersonationAccount CreateApprovedFolderImpersonation()
        {
            // Only when security, approved import and impersonation are all enabled does the
            // configured account get used; otherwise ImpersonationAccount.Empty.
            return IsEnabled && Configuration.ApprovedImport.Enabled && Configuration.ApprovedImport.UseImpersonation
                ? new ImpersonationAccount(Configuration.ApprovedImport.Username, Configuration.ApprovedImport.Password, Configuration.ApprovedImport.Domain, Configuration.ApprovedImport.LogonType)
                : ImpersonationAccount.Empty;
        }

        private SecurityManager LoadSecurityManager()
        {
            try
            {
                var authorizationDatabase = Path.Combine(SecurityPaths.Manager, "MAD.config");
                // When security is disabled or the file is missing, null is returned without
                // logging anything.
                if (IsEnabled && File.Exists(authorizationDatabase))
                    return Container.Resolve<SecurityManagerFactory>().Create(ApplicationContext);
            }
            catch (AuthenticationStateCorruptedException)
            {
                // A corrupted authentication state propagates to the caller; every other failure
                // is logged as fatal and turns into a null manager.
                throw;
            }
            catch (Exception ex)
            {
                Log.Fatal("Security manager could not be instantiated.", ex);
            }
            return null;
        }

        public async Task<bool> LogIn(Window ownerWindow, bool anonymousLogin = false)
        {
            // IsLoginSkipped returns true when login may proceed and false with the message to
            // show.
            if (!IsLoginSkipped(out var message))
            {
                ShowMessageToAuthenticate(message, ownerWindow);
                return false;
            }

            try
            {
                // A null manager throws SecurityManagerLoadException here, which the general catch
                // logs before showing the generic message.
                return await SecurityManager.LogIn(anonymousLogin);
            }
            catch (AuthenticationStateCorruptedException)
            {
                // Lets the corrupted-state exception reach the caller instead of being shown as a
                // failed login.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("SecurityManagerClient - SecurityManager.Login failed.", ex);
                ShowMessageToAuthenticate("We're unable to perform authentication. Please contact your administrator for more information.", ownerWindow);
                return false;
            }
        }

        private void ShowMessageToAuthenticate(string message, Window ownerWindow)
        {
            var result = MessageBoxManager.Show(message, "Log in failed", MessageBoxButton.OK, MessageBoxImage.Hand, ownerWindow);
        }

        /// <summary>
        /// Checks run in order and the first match decides. Example: routine account "lab",
        /// explicit authentication, non-admin Windows user "LAB" passes at the OrdinalIgnoreCase
        /// comparison; user "bob" is denied; an empty routine account under explicit authentication
        /// is denied at the second check before the empty-account check can allow it.
        /// </summary>
        private bool IsLoginSkipped(out string message)
        {
            message = null;

            if (IsEnabled && !IsLicensed)
            {
                message = "Enhanced Security is enabled but a valid license cannot be found.";
                return false;
            }

            var routineAccount = Configuration.Authentication.RoutineAccount;
            if (ExplicitAuthentication && string.IsNullOrEmpty(routineAccount))
            {
                message = "Enhanced Security configuration is invalid. Access to the software is denied. Please contact your administrator for more information.";
                return false;
            }

            // Autologin for any Windows account skips the routine-account check only when
            // anonymous login is also allowed.
            if (Configuration.Autologin.AnyWindowsAccount && IsAutologinAllowed && IsAnonymousAllowed)
            {
                return true;
            }

            // With no routine account configured, or for a Windows administrator, access is
            // granted without comparing user names.
            if (string.IsNullOrEmpty(routineAccount) || SystemContext.IsCurrentUserWinAdmin)
            {
                return true;
            }

            if (String.Equals(Environment.UserName, routineAccount, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            message = "Enhanced Security is enabled but you are not logged in to Windows with the expected routine user-account. Access to the software is denied. Please contact your administrator for more information.";
            return false;
        }

        public bool GetIsSystemSecured(out string host)
        {
            // Without explicit authentication host is null and the system counts as secured; with
            // a routine account it is secured only for non-admin Windows users.
            host = ExplicitAuthentication ? Configuration.Authentication.RoutineAccount :null;
            
            if(string.IsNullOrEmpty(host))
            {
                return true;
            }

            return !SystemContext.IsCurrentUserWinAdmin;
        }

        public Task BringAuthenticationWindowToFront()
        {
            // Returns a null task when security is disabled or the manager is not loaded.
            return SafeSecurityManager?.DisplayCurrentAuthentication();
        }

        public async Task<bool> LogOut()
        {
            return await SecurityManager.LogOut();
        }

        public bool Authenticate(string userName, string password)
        {
            return SecurityManager.Authenticate(userName, password);
        }

        public UserLevel? UserType => SafeSecurityManager != null ? SafeSecurityManager.LoggedInUserLevel : null;

        public bool IsLoggedIn => SafeSecurityManager?.IsLoggedIn ?? false;
        public string LoggedInUserName => SafeSecurityManager?.LoggedInUserName;
        public string LoggedInIdentityName => SafeSecurityManager?.LoggedInIdentityName;
        public string LoggedInUserId => SafeSecurityManager?.LoggedInUserId;
        public string LoggedInUserFullName => SafeSecurityManager?.LoggedInUserFullName;
        public string LastLoggedIn => SafeSecurityManager?.LoggedInLastSummary;
        public string AuthorizationGroup => SafeSecurityManager?.AuthorizationGroup?.Name;

        public void AddAuditTrailEntryOperation(string type, string description)
        {
            // Entries are dropped silently when security is disabled or nobody is logged in;
            // reading IsLoggedIn can trigger loading of the manager.
            if (!IsEnabled || !IsLoggedIn)
            {
                return;
            }

            SecurityManager.AddAuditTrailEntryOperation(type, description);
        }

        public void AddAuditTrailEntryOperation(Operation operation)
        {
            if (operation == null)
            {
                return;
            }

            // Example: Def "Method", Op "Edit" gives type "OperationApproved" and description
            // "Operation: Method Edit."
            AddAuditTrailEntryOperation("OperationApproved", $@"Operation: {operation.Def} {operation.Op}.");
        }

        public void AddAuditTrailEntryOperation(Operation operation, string description)
        {
            if (operation == null)
            {
                return;
            }

            // The type becomes Def and Op joined by a space, for example "Method Edit", with the
            // caller's description.
            AddAuditTrailEntryOperation($@"{operation.Def} {operation.Op}", description);
        }

        public Task DisplayUserManagementConsole(object parent)
        {
            return SecurityManager.DisplayUserManagementConsole(parent);
        }

        public bool CanDisplayUserManagementConsole()
        {
            return SecurityManager.CanManageSecuritySettings();
        }

        public Task<bool> ChangePassword(object parent)
        {
            return SecurityManager.DisplayChangePassword(parent, false);
        }

        public bool CanPerformOperation(Operation op, bool addToAuditTrail = false, bool showNotifications= false)
        {
            // With security disabled every operation is permitted, with no audit entry and no
            // timer reset.
            if (!IsEnabled)
            {
                return true;
            }

            var def = op.Def;
            var operationName = op.Op;
            // Checking a permission counts as user activity and restarts the log-out timer before
            // the check.
            ResetLogOutTimeOutTimer();
            var canPerformOperation = SecurityManager.CanUserPerformOperation(def, operationName);

            if (addToAuditTrail)
            {
                // The description here has no trailing period, unlike the single-argument
                // overload.
                AddAuditTrailEntryOperation(canPerformOperation ? "OperationApproved" : "OperationDenied", $@"Operation: {def} {operationName}");
            }

            if (showNotifications && !canPerformOperation)
            {
                var result = MessageBoxManager.Show("You do not have permission to perform this operation\n(" + def + " " + operationName  + ").", "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Hand, null);
            }

            return canPerformOperation;
        }

        public void Register(object window)
        {
            // Does not force loading: windows are monitored only once the manager exists and a
            // user is logged in.
            if (!IsEnabled || !_securityManagerLazy.IsValueCreated || !IsLoggedIn)
            {
                return;
            }

            Container.Resolve<ILogOutMonitoring>().MonitorWindow(window);
        }

        /// <summary>
        /// This will restart the LogOut timer to 0.
        /// </summary>
        public void ResetLogOutTimeOutTimer()
        {
            SafeSecurityManager?.ResetLogOutTimeOutTimer();
        }

        public void ReloadUserInformation()
        {
            // Users are reloaded before authorizations; both go through SecurityManager and throw
            // when no manager is loaded.
            SecurityManager.ReloadUsers();
            SecurityManager.ReloadAuthorizations();
        }

        public string GetResolvedRootFolder()
        {
            if (!IsEnabled)
            {
                return null;
            }

            // Null also when the data folder is the user default, so callers fall back to their
            // own default location.
            return Configuration.DataFolder.IsUserDefault() ? null : Configuration.DataFolder.Path;
        }

        public IUserSettings GetUserSettings(string userId)
        {
            return SecurityManager.GetUserSettings(userId);
        }

        public System.Collections.Generic.IEnumerable<IUserSettings>  GetUsers()
        {
            return SafeSecurityManager?.GetUsers();
        }

        public bool CanUserSignDocument(string reasonId, bool isProtocol)
        {
            return SafeSecurityManager?.CanUserSignDocument(reasonId, isProtocol) ?? false;
        }

        public ElectronicSignatureDefinitions GetElectronicSignatureDefinitions()
        {
            return SecurityManager.GetElectronicSignatureDefinitions();
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only sessions that the manager supports cause the process to end on suspend.
            if (!IsEnabled || !IsSessionSupported)
                return;

            if (e.Mode == PowerModes.Suspend)
            {
                Log.Info("Due to ES Synchronization, this process will be shutdown on power suspend.");
                // Disposes the client, detaching this handler and disposing the manager, before
                // killing the current process.
                Dispose();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        private void ReleaseUnmanagedResources()
        {
            if (_disposed)
            {
                return;
            }
            Log.Debug($@"SecurityManagerClient.{nameof(ReleaseUnmanagedResources)}().");
            // Detaching first keeps the static SystemEvents from holding this instance or calling
            // it after release.
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            try
            {
                if (_securityManagerLazy?.IsValueCreated == true)
                {
                    // Checks IsValueCreated so disposal does not build a manager just to dispose
                    // it; the null-conditional covers a failed load.
                    _securityManagerLazy.Value?.Dispose();
                }
            }
            catch (Exception e)
            {
                Log.Error("Disposing error in SecurityManagerClient.", e);
                // Logs and rethrows, leaving _disposed false.
                throw;
            }
            _disposed = true;
        }

        public void Dispose()
        {
            ReleaseUnmanagedResources();
            // Suppresses the finalizer so the release is not repeated after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        ~SecurityManagerClient()
        {
            // Runs on the finalizer thread when Dispose was never called, logging and disposing
            // the manager there.
            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Creates the security manager on the thread of the given dispatcher (the message loop of
        /// a program that keeps the session, such as the authentication controller); false when
        /// security is off or the manager could not be loaded.
        /// </summary>
        public bool Initialize(Dispatcher dispatcher)
        {
            // Returns false without touching the lazy value, so a disabled client never builds a
            // manager here.
            if (!IsEnabled)
                return false;

            // Invoke runs the load on the dispatcher's thread and blocks until it finishes; called
            // from that thread it runs inline.
            return dispatcher.Invoke(() => _securityManagerLazy.Value != null);
        }

        private SecurityManager CreateSecurityManager()
        {
            var securityManager = LoadSecurityManager();
            // The registration and the initialized flag are set whether or not loading returned a
            // manager.
            Container.RegisterSingleton<ISecurityMonitor, ISecurityManagerClient>();
            ApplicationContext.IsSecurityInitialized = true;
            return securityManager;
        }
    }
}
