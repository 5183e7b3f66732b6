/*
 * Contracts through which a desktop runtime works with the security manager.
 * ISecurityManagerClient gathers permission checks, signature settings, account details and
 * monitoring into one disposable client, and adds login, logout, authentication, password and
 * console calls. ISecurityState carries the IsEnabled flag that the client, operations and account
 * contracts inherit. IConfigurationLocation and IConfigurationBackup describe the manager folder
 * and saving or restoring security configuration as files.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// ISecurityState is reached directly and through IAuthorizedOperations and
    /// IAuthenticatedAccount. C# merges these into one IsEnabled member, so an implementation
    /// supplies it once.
    /// </summary>
    public interface ISecurityManagerClient : IAuthorizedOperations, ISecurityState, ISignaturesSettings, IAuthenticatedAccount, ISecurityMonitor, IDisposable
    {
        //this is to handle the control state explicitely based on global security setting
        //which is in addition to the IsEnabled property
        bool IsLicensed { get; }
        bool ExplicitAuthentication { get; }
        bool IsAnonymousAllowed { get; }
        DataCertificationMethod DataCertificationMethod { get; }
        ISecureFileDialog SecureFileDialog { get; }
        string ApprovedImportFolder { get; }
        ImpersonationAccount ApprovedFolderImpersonation { get; }
        /// <summary>
        /// Receives a WPF Dispatcher, which runs work on the thread that owns it; the bool reports
        /// the outcome.
        /// </summary>
        bool Initialize(Dispatcher dispatcher);
        /// <summary>
        /// The owner window defaults to null and anonymousLogin to false; the Task result carries
        /// success.
        /// </summary>
        Task<bool> LogIn(Window ownerWindow = null, bool anonymousLogin = false);
        Task<bool> LogOut();
        /// <summary>
        /// Synchronous and given credentials directly, unlike LogIn.
        /// </summary>
        bool Authenticate(string userName, string password);
        Task DisplayUserManagementConsole(object parent);
        bool CanDisplayUserManagementConsole();
        Task<bool> ChangePassword(object parent);
        void ResetLogOutTimeOutTimer();
        void ReloadUserInformation();
        /// <summary>
        /// Returns the secured state and sets host through the out parameter, which C# requires to
        /// be assigned on every return.
        /// </summary>
        bool GetIsSystemSecured(out string host);
        Task BringAuthenticationWindowToFront();
        string GetResolvedRootFolder();
        /// <summary>
        /// Whether the security manager keeps a session (the power handler of the desktop's
        /// security facade ends the process on suspend only then).
        /// </summary>
        bool IsSessionSupported { get; }
    }

    /// <summary>
    /// Base contract holding only IsEnabled.
    /// </summary>
    public interface ISecurityState
    {
        /// <summary>
        /// If false, the DSS Client is not doing authentication, permission checking and will allow everything.
        /// </summary>
        bool IsEnabled { get; }
    }

    public interface IConfigurationLocation
    {
        /// <summary>
        /// The folder of the MASS_Manager application for use in setting up runtime security
        /// </summary>
        IFolder ManagerFolder { get; }
    }

    /// <summary>
    /// Create yields an IFile, and Import takes an IFile and answers with an ISandbox.
    /// </summary>
    public interface IConfigurationBackup
    {
        /// <summary>
        /// The local folder where backups may be performed
        /// </summary>
        IFolder TargetFolder { get; }

        /// <summary>
        /// Create a backup of the security configuration of a MAD security deployment
        /// </summary>
        /// <param name="sourceFolder">(Optional) The top folder to include. If not specified the runtime current folder is used</param>
        IFile Create(IFolder sourceFolder);

        /// <summary>
        /// Import MAD security system configuration from a previously created file.
        /// </summary>
        ISandbox Import(IFile sourceFile);
    }

    /// <summary>
    /// This is the Public interface for MAD run-times, e.g. Workstation, for reporting poential security issues.
    /// Implemented by the DSS Client. 
    /// </summary>
    public interface IAuthenticatedAccount : ISecurityState
    {
        /// <summary>
        /// Identifies the user level for the currently logged in user if any.
        /// </summary>
        UserLevel? UserType { get; }

        /// <summary>
        /// Indicates whether a User is logged into the current environment.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Name given by the user in the user name field, this coule be the domain account or internal account but the name given.
        /// </summary>
        string LoggedInUserName { get; }

        /// <summary>
        /// The intern representation of the user name so for domain users the user name plus the domain or the internal user ID. This is used
        /// internally as a identifier for which user is logged in so that security roles can be assigned.
        /// </summary>
        string LoggedInIdentityName { get; }

        /// <summary>
        /// Identifies the user ID for the currently logged in user.
        /// </summary>
        string LoggedInUserId { get; }

        /// <summary>
        /// The full name of the logged-in user. Will not be null for logged-in users.
        /// </summary>
        string LoggedInUserFullName { get; }

        /// <summary>
        /// The last successful login time of the logged-in user. Will not be null for logged-in users.
        /// </summary>
        string LastLoggedIn { get; }

        /// <summary>
        /// Indicates if the user has no password.
        /// </summary>
        bool IsLoggedInAnonymous { get; }

        /// <summary>
        /// The account group that should be used for issuing new tokens for this session
        /// </summary>
        string AuthorizationGroup { get; }
        /// <summary>
        /// IEnumerable exposes no count, so callers iterate to learn how many users there are.
        /// </summary>
        IEnumerable<IUserSettings> GetUsers();
        IUserSettings GetUserSettings(string userId);
    }
}
