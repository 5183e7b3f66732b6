/*
 * Mediates between a client application and pluggable authentication, user management, security
 * options, authorisation, login log and audit trail components, which are supplied to the internal
 * constructor. Every login flows through LogInImpl. A caller delegate returns an error message
 * (null or empty means success) and the supplied user name. The user's settings are then checked
 * either for locks, failed-attempt counts and password aging, or, under OS-managed security, only
 * for a required password change. Console and password dialogs open one shared user-management
 * editing session and are tracked in _boundConsoles. OnConsoleClosed releases that session, and a
 * logout closes every tracked console. Many members check disposal, directly or through the
 * LoggedInUser getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Common;
using NormeRex.Security.Common.Exceptions;
using XmlAuthenticationLibrary;
using NormeRex.PlugIns.Interfaces.Security;
using System.Globalization;
using System.Windows;

namespace SecurityManagementLibrary
{
    /// <summary>
    /// Mediates interactions between client system and a plugin.
    /// </summary>
    public partial class SecurityManager : IDisposable
    {
        /// <summary>
        /// The collaborators are fixed at construction. Some uses of the optional plugins go
        /// through null-tolerant wrappers (UseLoginLog, UserManagementFunc) or explicit null
        /// checks.
        /// </summary>
        private readonly IAuthentication _authentication;
        private readonly IUserManagement _userManagement;
        private readonly ISecurityOptionsManagement _securityOptionsManagement;
        private readonly IAuthorisation _authorisation;
        private readonly ILogInLog _logInLog;
        private readonly IAuditTrail _auditTrail;

        // private
        private object _loggedInUser;
        /// <summary>
        /// Used to dispatch UserLoggedOut event.
        /// </summary>
        private event Action<Object, LogOutEventArgs> UserLoggedOutImpl = delegate { };
        /// <summary>
        /// Occur when a user has logged out.
        /// </summary>
        public event Action<Object, LogOutEventArgs> UserLoggedOut
        {
            // Forwards subscriptions to the private event. Its empty initial delegate lets
            // OnAuthenticationLogOut raise it without a null check.
            add
            {
                UserLoggedOutImpl += value;
            }
            remove
            {
                UserLoggedOutImpl -= value;
            }
        }
        //private
        private void OnAuthenticationLogOut(object sender, LogOutEventArgs e)
        {
            // The current login log has one log out entry for both reasons. Logging failures are
            // swallowed by UseLoginLog.
            UseLoginLog((log) => log.LogLogOut(e.User));

            // The manager's session state is cleared before consoles are closed and subscribers
            // are notified.
            LoggedInUser = null;

            LoggedInUserFullName = "";
            LoggedInLastSummary = "";

            // Closes every console registered by DisplayUserManagementConsole or
            // DisplayChangePassword and empties the tracking list.
            CloseBindedConsoles();

            // Subscribers are notified last, after the manager already reflects the logout; the
            // sender and event args are passed through unchanged.
            UserLoggedOutImpl(sender, e);
        }
        /// <summary>
        /// Determines whether specified user can perform specified operation.
        /// Logged in user is used as a referral user.
        /// </summary>
        /// <param name="definition">Protected definition.</param>
        /// <param name="operation">Operation being performed.</param>
        /// <returns>
        /// True is user can perform the operation
        /// </returns>
        public bool CanUserPerformOperation(string definition, string operation)
        {
            // Throws ObjectDisposedException after Dispose. The checks below return false instead
            // of throwing when nobody is logged in or no settings are available.
            ValidateObjectState();

            if (LoggedInUser == null) return false;
            // Settings are looked up by the user name string stored in LoggedInUser. Without a
            // user management plugin, UserManagementFunc yields null and the method returns false.
            IUserSettings userSettings = UserManagementFunc( (um) => um.GetOrAddUserSettings(LoggedInUser.ToString()));
            if (userSettings == null) return false;
            // Permission is decided per group, not per user: only the user's Group is passed to
            // the authorisation plugin with the definition and operation.
            return _authorisation.CanUserPerformOperation(userSettings.Group, definition, operation);
        }
        //private
        private void UseLoginLog(Action<ILogInLog> action)
        {
            // Without a login log every logging call is a no-op. Any exception thrown by the log
            // is swallowed, so logging never changes the outcome of a login or logout.
            if (_logInLog != null)
            {
                try
                {
                    action(_logInLog);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Adds an entry to the audit trail.
        /// If there is a logged in user then that user name is used as an entry author.
        /// This works only for logged in users otherwise and exception will be raised.
        /// </summary>
        /// <param name="type">Entry type</param>
        /// <param name="data1">Entry data</param>
        public void AddAuditTrailEntryOperation(string type, string data1)
        {
            // The audit trail is checked before login state, so a missing trail throws even when a
            // user is logged in.
            if (_auditTrail == null)
            {
                throw new SecurityManagerException("Audit trail is not implemented.");
            }

            if (LoggedInUser == null)
            {
                throw new SecurityManagerException(String.Format("Only logged in users have access to user management."));
            }
            // Writing an audit entry counts as user activity and restarts the automatic logout
            // timer before the entry is added.
            _authentication.ResetLogOutTimeOutTimer();

            // The author passed is the LoggedInUser object, which LogInImpl sets to the user name
            // string.
            _auditTrail.AddEntry(LoggedInUser, type, data1);
        }
        //private
        private void UserManagementAction(Action<IUserManagement> action)
        {
            // Does nothing when no user management plugin was supplied.
            if (_userManagement != null)
            {
                action(_userManagement);
            }
        }
        //private
        private T UserManagementFunc<T>(Func<IUserManagement, T> func, T defaultValue = default(T))
        {
            // defaultValue falls back to default(T), so reference-type results come back null when
            // user management is absent.
            if (_userManagement != null)
            {
                return func(_userManagement);
            }

            return defaultValue;
        }

        //private
        private IUserManagementConsole _console;

        /// <summary>
        /// Default console used if anther one is not specified.
        /// </summary>
        public IUserManagementConsole DefaultConsole 
        {
            // Used by every overload that takes no console. If it is null, LogInImpl throws
            // ArgumentNullException for the console parameter.
            get { return _console; }
            set { _console = value;  } 
        }

        private string _configFolder;
        /// <summary>
        /// An path currently used for security configuration storage.
        /// </summary>
        public string ConfigFolder
        {
            get { return _configFolder; }
            // Set once by the constructor.
            private set { _configFolder = value; }
        }

        /// <summary>
        /// String visualising details about logged in user. An exception is raised if user is not logged in.
        /// </summary>
        public string LoggedInUserDetails
        {
            get
            {
                if (LoggedInUser == null)
                {
                    throw new SecurityManagerException("User is not logged in");
                }

                // Null here means either no user management plugin exists or the plugin returned
                // no settings for the logged-in name.
                IUserSettings user = UserManagementFunc((um) => um.GetOrAddUserSettings(LoggedInUser.ToString()));
                if (user == null)
                {
                    throw new SecurityManagerException("Internal application exception. Logged in user does not exist");
                }

                // group may be null; the text below then reads "Not assigned to a group".
                AuthorisationGroup group = _authorisation.GetAuthorisationGroupDetails(user.Group);

                string fullName;
                // The full name is shown only when it adds information. Example: FullName "Shift
                // Lead", UserName "lead1", Level SystemAdministrator, group "Operators" gives
                // "Shift Lead (lead1) - SystemAdministrator (Operators)". With FullName empty or
                // equal to "lead1", the result starts with just "lead1".
                if (String.IsNullOrEmpty(user.FullName) || user.FullName == user.UserName)
                {
                    fullName = user.UserName;
                }
                else 
                {
                    fullName = String.Format("{0} ({1})", user.FullName, user.UserName);
                }
                return String.Format("{0} - {1} ({2})", fullName, user.Level, (group != null)?group.Name:"Not assigned to a group");
            }
        }
        //private
        private string _loggedInUserFullName;
        /// <summary>
        /// Set on successful login to FullName, or to the user name when FullName is empty. Reset
        /// to an empty string on logout.
        /// </summary>
        public string LoggedInUserFullName
        {
            get
            {
                return _loggedInUserFullName;
            }
            private set { _loggedInUserFullName = value; }
        }
        //private
        private string _loggedInLastSummary;
        /// <summary>
        /// Set on successful login from the user's stored LastLoginAttempt text, or the first-login
        /// text when none is stored. It is also handed to the management console.
        /// </summary>
        public string LoggedInLastSummary
        {
            get
            {
                return _loggedInLastSummary;
            }
            private set { _loggedInLastSummary = value; }
        }

        /// <summary>
        /// This flag decides whether password aging is enforced in AnalyseLogInWithValidation.
        /// </summary>
        public bool PasswordManagement
        {
            get { return _userManagement.PasswordManagement; }
        }

        /// <summary>
        /// The authentication plugin is dereferenced immediately, and ApplyCurrentSecurityOptions
        /// needs security options management. Both must therefore be non-null, while the other
        /// plugins are optional at construction.
        /// </summary>
        internal SecurityManager(IAuthentication authentication, IUserManagement userManagement, ISecurityOptionsManagement securityOptionsManagement ,IAuthorisation authorisation, ILogInLog logInLog, IAuditTrail auditTrail, string configFolder)
        {
            _authentication = authentication;
            _userManagement = userManagement;
            _securityOptionsManagement = securityOptionsManagement;
            // LogOutSilently detaches this subscription temporarily so internal logouts do not
            // reach the handler.
            _authentication.UserStateChanged += OnAuthenticationUserStateChanged;
            _authorisation = authorisation;
            _logInLog = logInLog;
            _auditTrail = auditTrail;

            ConfigFolder = configFolder;

            // Pushes the stored security options into the authentication plugin once here, and
            // again after each management console display returns.
            ApplyCurrentSecurityOptions();
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization. It
        /// disposes the authentication plugin.
        /// </summary>
        ~SecurityManager()
        {
            Dispose();
        }
       
        /// <summary>
        /// A currently logged in user. Or null if none logged in.
        /// </summary>
        public object LoggedInUser
        {
            get 
            {
                // Because even reading the current user throws after disposal, every member that
                // reads LoggedInUser inherits this disposal check.
                ValidateObjectState();

                return _loggedInUser; 
            }
            private set { _loggedInUser = value; }
        }

        public bool LogIn(Object ownerWindowHandle)
        {
            // Uses DefaultConsole for any password change dialog the login analysis needs.
            return LogIn(ownerWindowHandle, DefaultConsole);
        }

        /// <summary>
        /// Provides log in procedure using plugIns.
        /// </summary>
        /// <returns>true if user has been successfully logged in</returns>
        public bool LogIn(Object ownerWindowHandle, IUserManagementConsole userManagementConsole)
        {
            // Adapts interactive login to LogInImpl's contract. Item1 is the error message (null
            // or empty means success) and Item2 is the user name that was supplied.
            Func<object, Tuple<string, string>> caller = (Object handle) =>
            {
                String providedUserName;
                String message = LogInWithUserCheck(handle, out providedUserName);

                return new Tuple<string, string>(message, providedUserName);
            };

            return LogInImpl(ownerWindowHandle, userManagementConsole, caller);
        }

        //private 
        private bool LogInImpl(Object ownerWindowHandle, IUserManagementConsole userManagementConsole, Func<Object, Tuple<string, string>> authenticationCaller)
        {
            ValidateObjectState();

            // Checked before authentication runs, so a null console never reaches the plugin.
            if (userManagementConsole == null) throw new ArgumentNullException("userManagementConsole");

            if (_userManagement == null)
            {
                throw new SecurityManagerException("UserManagement was not initialised.");
            }

            // Runs the supplied authentication step, which may show a login dialog or perform an
            // auto-login.
            var result = authenticationCaller(ownerWindowHandle);

            String message = result.Item1;
            String providedUserName = result.Item2;

            // Success is inferred only from an empty message; the analysis below can still turn it
            // into a failure.
            bool isSuccess = String.IsNullOrEmpty(message);
            // With no user name there is nothing to log, count or record, so the attempt simply
            // fails.
            if (String.IsNullOrEmpty(providedUserName))
                return false;


            // update log in log
            if (isSuccess == false)
            {
                // Failed attempts are logged here, before settings are fetched. Successful ones
                // are logged further down only if the analysis also succeeds.
                UseLoginLog((log) => log.LogLogInAttempt(providedUserName, false, message));
            }

            // A direct call rather than UserManagementFunc, since _userManagement was checked for
            // null above.
            IUserSettings userSettings = _userManagement.GetOrAddUserSettings(providedUserName);
            // Authentication succeeding without a settings record is treated as an internal
            // inconsistency and throws. A failed attempt with no record simply stays failed with a
            // generic message.
            if (userSettings == null)
            {
                if (isSuccess)
                {
                    throw new SecurityManagerException("User was authenticated, but his details are absent.");
                }
                message = "LogIn attempt failed.";
            }
            else
            {
                // The OS-managed path skips lock checks, failed-attempt counting and password
                // aging. The validating path applies all three. Either path can turn an
                // authenticated login into a failure.
                isSuccess = _userManagement.OSManagedSecurity ? 
                                AnalyseLogInWithoutValidation(message, userSettings, userManagementConsole) :
                                AnalyseLogInWithValidation(message, userSettings, userManagementConsole);
            }

            // Success!
            if (isSuccess)
            {
                UseLoginLog((log) => log.LogLogInAttempt(userSettings.UserName, true, ""));

                // LoggedInUser holds the user name string; other members call ToString() on it to
                // look up settings.
                LoggedInUser = userSettings.UserName;
                // Fill in security session details
                LoggedInUserFullName = String.IsNullOrEmpty(userSettings.FullName) ?
                    userSettings.UserName : userSettings.FullName;

                // Computed before RecordLastLoginSummary writes the new Succeeded summary below.
                // An empty LastLoginAttempt yields the first-login text.
                LoggedInLastSummary = RecognizeLoggedInLastSummary(userSettings.LastLoginAttempt);

                RecordLastLoginSummary(userSettings.UserName, LastLoginSummaryType.Succeeded);
            }


            return isSuccess;
        }

        /// <summary>
        /// Provides automatic login delegating correctness verification of credentials to an authentication plugIn.
        /// </summary>
        public bool AutoLogIn(Object ownerWindowHandle, string userName, string password)
        {
            // Same as the four-argument overload, using DefaultConsole.
            return AutoLogIn(ownerWindowHandle, userName, password, DefaultConsole);
        }

        /// <summary>
        /// Provides automatic login delegating correctness verification of credentials to an authentication plugIn.
        /// </summary>
        public bool AutoLogIn(Object ownerWindowHandle, string userName, string password, IUserManagementConsole userManagementConsole)
        {
            // force to log out silently a currently logged in user
            if (LoggedInUser != null)
            {
                // LogOutSilently detaches the state-change handler during the logout, so
                // LoggedInUser is cleared here by hand.
                LogOutSilently();
                LoggedInUser = null;
            }

            Func<object, Tuple<string, string>> caller = (Object ownderWindowHandle) =>
            {
                string message;
                try
                {
                    // A false result from the plugin becomes a generic failure message; a null
                    // message signals success to LogInImpl.
                    message = _authentication.LogIn(userName, password, false) ? null : "LogIn attempt failed.";
                }
                catch (InvalidOperationException)
                {
                    // A plugin that cannot log in from credentials throws
                    // InvalidOperationException, which is turned into a failure message instead of
                    // propagating.
                    message = "Opeartion is not supported by authentication plugIn";
                }

                // The given userName is returned even on failure, so LogInImpl can log and count
                // the failed attempt against it.
                return new Tuple<string, string>(message, userName);
            };
            return LogInImpl(ownerWindowHandle, userManagementConsole, caller);
        }

        //private
        private bool AnalyseLogInWithValidation(string logInErrorMessage, IUserSettings userSettings, IUserManagementConsole userManagementConsole)
        {
            Boolean isSuccess = String.IsNullOrEmpty(logInErrorMessage);
            String providedUserName = userSettings.UserName;
            // A locked account fails whatever the credentials. If the plugin did authenticate, it
            // is logged out silently so no plugin session remains.
            if (userSettings.IsLocked)
            {
                if (isSuccess)
                {
                    LogOutSilently();
                }

                UseLoginLog((log) => log.LogLogInAttempt(userSettings.UserName, false, "Log in failed because user is locked out."));

                // A locked attempt records a Locked summary but does not touch the failed-attempt
                // counter.
                RecordLastLoginSummary(userSettings.UserName, LastLoginSummaryType.Locked);
                return false;
            }


            // Success resets the in-memory count to 0 and failure increments it. Counts live only
            // in this SecurityManager instance.
            UpdateFailedLoginAttemptsCount(providedUserName, isSuccess);

            var securityOptions = _securityOptionsManagement.GetOptions();
            if (!isSuccess)
            {
                RecordLastLoginSummary(providedUserName, LastLoginSummaryType.Failed);
                
                // Example: with FailedLoginAttemptsCount 3, the third consecutive failure raises
                // the count to 3. CheckUserIsAvailable then returns false and the account is
                // locked.
                if (!CheckUserIsAvailable(providedUserName, securityOptions))
                {
                    // Locking needs the shared editing session, which is closed again straight
                    // after the state change.
                    if (_userManagement.TryStartEditingSession())
                    {
                        _userManagement.SetUserLockedState(providedUserName, true);
                        _userManagement.CloseSession();
                    }
                    
                    UseLoginLog((log) => log.LogUserLockedOut(providedUserName, String.Format("User was locked out because of {0} failed log in attempts.", securityOptions.FailedLoginAttemptsCount)));
                }
                return false;
            }
            else if (_userManagement.PasswordManagement)
            {
                // Aging is enforced only when the plugin manages passwords. Declining the forced
                // change fails the login.
                if (!CheckPasswordAging(userManagementConsole, userSettings, securityOptions))
                {
                    UseLoginLog((log) => log.LogLogInAttempt(userSettings.UserName, false, "User cancelled password change requirement so was logged out."));

                    // The credentials were correct, so the stored summary says Succeeded even
                    // though this login returns false.
                    RecordLastLoginSummary(providedUserName, LastLoginSummaryType.Succeeded);
                    return false;
                }
            }

            return true;
        }

        private bool AnalyseLogInWithoutValidation(string logInErrorMessage, IUserSettings userSettings, IUserManagementConsole userManagementConsole)
        {
            Boolean isSuccess = String.IsNullOrEmpty(logInErrorMessage);
            String userName = userSettings.UserName;

            if (isSuccess)
            {
                // LogInImpl calls this only when OSManagedSecurity is true, so there the condition
                // reduces to the user's IsPasswordChangeRequired flag.
                if ((_userManagement.PasswordManagement || _userManagement.OSManagedSecurity) && userSettings.IsPasswordChangeRequired)
                {
                    // Opens the password dialog in forced mode with no owner window. That call
                    // takes the editing session and registers the console.
                    if (!DisplayChangePassword(null, userSettings.UserName, userManagementConsole, true))
                    {
                        UseLoginLog((log) => log.LogLogInAttempt(userSettings.UserName, false, "User cancelled password change requirement so was logged out."));

                        RecordLastLoginSummary(userName, LastLoginSummaryType.Succeeded);
                        return false;
                    }
                }

                return true;
            }
            else
            {
                // No failed-attempt counting or locking on this path; only the Failed summary is
                // stored.
                RecordLastLoginSummary(userName, LastLoginSummaryType.Failed);
                return false;
            }
        }

        //private
        private void LogOutSilently()
        {
            // Detaching around LogOut keeps OnAuthenticationUserStateChanged from reacting to this
            // internal logout. Callers must clear LoggedInUser themselves.
            _authentication.UserStateChanged -= OnAuthenticationUserStateChanged;
            _authentication.LogOut();
            _authentication.UserStateChanged += OnAuthenticationUserStateChanged;

        }

        //private
        private void RecordLastLoginSummary(string userName, LastLoginSummaryType type)
        {
            // Skipped without error when the editing session cannot be opened. The stored value is
            // formatted text, so its timestamp is the time of recording.
            if (_userManagement.TryStartEditingSession())
            {
                string message = RecognizeLoggedInLastSummary(type);
                _userManagement.SetUserLoginSummary(userName, message);

                _userManagement.CloseSession();
            }
        }

        //private
        private string RecognizeLoggedInLastSummary(string lastLoginAttempt)
        {
            // An empty stored summary means no earlier attempt was recorded, so the first-login
            // text is used instead.
            return String.IsNullOrEmpty(lastLoginAttempt) ? 
                RecognizeLoggedInLastSummary(LastLoginSummaryType.First) : lastLoginAttempt;
        }
        //private
        private string RecognizeLoggedInLastSummary(LastLoginSummaryType summaryType)
        {
            // Local time formatted with the invariant culture: two-digit day, full English month
            // name, four-digit year, then 24-hour hours and minutes.
            string dateTpme = DateTime.Now.ToString(@"dd MMMM yyyy, HH:mm", CultureInfo.InvariantCulture);

            // First ignores the timestamp; any unlisted value yields an empty string.
            switch (summaryType)
            {
                case LastLoginSummaryType.First:
                    return "This is your first log in.";
                case LastLoginSummaryType.Locked:
                    return String.Format("A log in attempt was made on your locked account on {0}.", dateTpme);
                case LastLoginSummaryType.Failed:
                    return String.Format("WARNING: An unsuccessful log in attempt was made on your account on {0}.", dateTpme);
                case LastLoginSummaryType.Succeeded:
                    return String.Format("You last logged in successfully on {0}.", dateTpme);
                default:
                    return "";
            }
        }
        //private
        private string LogInWithUserCheck(object ownerWindowHandle, out string providedUserName)
        {
            String message = null;
            try
            {
                // Plugins that carry default credentials try auto-login first, but only when a
                // default user name is configured.
                if (_authentication is IDefaultCredentialsContainer)
                {
                    IDefaultCredentialsContainer credentialsContainer = (IDefaultCredentialsContainer)_authentication;
                    if (!String.IsNullOrEmpty(credentialsContainer.DefaultUserName))
                    {
                        // A false AutoLogIn result or an empty plugin user name both give null. A
                        // warning is then raised and interactive login follows.
                        providedUserName = credentialsContainer.AutoLogIn() ? _authentication.LoggedInUser : null;
                        if (String.IsNullOrEmpty(providedUserName))
                        {
                            SecurityWarning warning = new SecurityWarning("Your auto-login credentials are incorrect. You will be prompted to log in manually.", "Incorrect credentials");
                            RaiseSecurityWarning(warning);
                            providedUserName = null;
                        }
                        else // user is logged in
                        {
                            // A null message with providedUserName set tells LogInImpl the login
                            // succeeded.
                            return null;
                        }
                    }
                }

                // The message and user name from the interactive step flow straight back to
                // LogInImpl.
                message = LogInInteractively(out providedUserName);
            }
            catch (UserAlreadyLoggedInException) // do not consider this sutuaction exception and auto log in the user (though this logic seems to be specific)
            {
                // If the plugin reports a user already logged in, this is treated as a successful
                // login under that user's name.
                providedUserName = _authentication.LoggedInUser.ToString();
                return null;
            }
            
            // With no user name the message is dropped. LogInImpl then returns false because the
            // name is empty, and nothing is logged.
            if (String.IsNullOrEmpty(providedUserName))
            {
                return null;
            }

            return message;
        }

        //private
        private bool CheckPasswordAging(IUserManagementConsole userManagementConsole, IUserSettings userSettings, ISecurityOptions securityOptions)
        {
            if (userSettings == null)
            {
                throw new ArgumentNullException("userSettings");
            }

            // PasswordAging is in days; zero or negative disables aging. Example: with 90, a
            // change made 91.5 days ago (UTC) forces a new password, while exactly 90.0 days does
            // not, since the comparison is strictly greater.
            if (securityOptions.PasswordAging > 0)
            {
                if (DateTime.UtcNow.Subtract(userSettings.LastPasswordChange).TotalDays > securityOptions.PasswordAging)
                {
                    if (!DisplayChangePassword(null, userSettings.UserName, userManagementConsole, true))
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        //private
        private bool CheckUserIsAvailable(string userName, ISecurityOptions securityOptions)
        {
            // Available when lockout is off (limit 0), no failures are recorded, or failures are
            // below the limit. With limit 3, two failures is available and three is not. Keys are
            // user name strings compared with default string equality, so names differing only in
            // case count separately.
            return securityOptions.FailedLoginAttemptsCount == 0 || !_failedLoginAttempts.ContainsKey(userName) ||
                   _failedLoginAttempts[userName] < securityOptions.FailedLoginAttemptsCount;
        }
        /// <summary>
        /// Number of failed log in attempts for accessing accounts which are a subject to lockouts.
        /// </summary>
        private readonly Dictionary<object, int> _failedLoginAttempts = new Dictionary<object, int>();
        //private
        private void UpdateFailedLoginAttemptsCount(string userName, bool isSuccess)
        {
            // Reached on every validated login that was not rejected for a lock.
            if (isSuccess)
            {
                _failedLoginAttempts[userName] = 0;
            }
            else
            {
                if (_failedLoginAttempts.ContainsKey(userName))
                {
                    _failedLoginAttempts[userName]++;
                }
                else
                {
                    _failedLoginAttempts[userName] = 1;
                }
            }
        }

        /// <summary>
        /// A current authentication class for logging in users.
        /// </summary>
        public string AuthenticationClass
        {
            get 
            {
                // Returns the namespace-qualified runtime type name of the authentication plugin.
                return _authentication.GetType().FullName; 
            }
        }
        /// <summary>
        /// Log out a current user. If no user is logged in then nothing happens.
        /// </summary>
        public void LogOut()
        {
            ValidateObjectState();

            try
            {
                // The state-change subscription stays attached here, unlike LogOutSilently, so the
                // plugin's logout notification reaches this manager.
                _authentication.LogOut();
            }
            catch(UserNotLoggedInException)
            {
                // ignore
            }
        }
        /// <summary>
        /// Request to reset log out time.
        /// </summary>
        public void ResetLogOutTimeOutTimer()
        {
            // No disposal or login check; the call goes straight to the plugin.
            _authentication.ResetLogOutTimeOutTimer();
        }

        /// <summary>
        /// Title of the log in window.
        /// </summary>
        public string LoginWindowTitle
        {
            get 
            {
                // Only the XML authentication plugin has a title; with other plugins reads return
                // null and writes are ignored.
                var xmlAuthentication = _authentication as SimpleXmlAuthentication;
                return xmlAuthentication == null ? null : xmlAuthentication.LoginWindowTitle;
            }
            set
            {
                var xmlAuthentication = _authentication as SimpleXmlAuthentication;
                if (xmlAuthentication != null) xmlAuthentication.LoginWindowTitle = value;
            }
        }
        /// <summary>
        /// Static wrapper for Management Console window.
        /// Working with this method is similar to working with a modal window, that is the method blocks until the management console has been closed.
        /// Console result is not processed by the method or at all.
        /// </summary>
        public void DisplayUserManagementConsole(Object ownerWindowHandle)
        {
            DisplayUserManagementConsole(ownerWindowHandle, DefaultConsole);
        }

        /// <summary>
        /// Static wrapper for Management Console window.
        /// Working with this method is similar to working with a modal window, that is the method blocks until the management console has been closed.
        /// Console result is not processed by the method or at all.
        /// </summary>
        public void DisplayUserManagementConsole(object ownerWindowHandle, IUserManagementConsole console)
        {
            ValidateObjectState();

            if (_userManagement == null)
            {
                throw new SecurityManagerException("UserManagement is not implemented.");
            }

            // With nobody logged in, a temporary login is made just to authorise console access,
            // and the finally block below undoes it.
            bool shouldLogout = LoggedInUser == null;
            if (shouldLogout)
            {
                if (!LogIn(ownerWindowHandle, console))
                {
                    throw new SecurityManagerException("Only logged in administrators have access to user management.");
                }
                // Returns focus to a WPF owner window after the login dialog.
                if (ownerWindowHandle is Window)
                {
                    ((Window)ownerWindowHandle).Focus();
                }
            }
            _authentication.ResetLogOutTimeOutTimer();

            // Non-null here: either a user was already logged in or the LogIn above succeeded.
            String operatingUser = LoggedInUser.ToString();
            IUserSettings loggedUser = _userManagement.GetOrAddUserSettings(operatingUser);

            // The finally block logs out a temporary user whether the checks pass or throw. A
            // session opened by TryStartEditingSession stays open for the console.
            try
            {
                if (loggedUser == null)
                {
                    throw new SecurityManagerException("Internal error. User management data is not consistent.");
                }

                // The rules depend on the console access flags configured in user management; see
                // CheckUserPermissions.
                if (!CheckUserPermissions(loggedUser.Level))
                {
                    throw new SecurityManagerException("You do not have sufficient permissions to access user management console.");
                }

                // The single editing session is shared with password dialogs and last-login
                // updates. OnConsoleClosed releases it.
                if (!_userManagement.TryStartEditingSession())
                {
                    throw new SecurityManagerException("The Management Console is already open.");
                }
            }
            finally
            {
                if (shouldLogout)
                {
                    LogOutSilently();
                    LoggedInUser = null;
                }
            }

            // operatingUser was captured before any temporary logout, so the console is configured
            // for that user even if LoggedInUser is null now.
            ManagementConsoleConfiguration consoleConfiguration = BuildConsoleConfiguration(operatingUser);

            // Tracking the console lets OnConsoleClosed release the session and lets a logout
            // close the console.
            console.Closed += OnConsoleClosed;
            _boundConsoles.Add(console);

            // The two validators are passed in; each returns null when valid or an error message
            // otherwise.
            console.Display(ownerWindowHandle, consoleConfiguration, null, _authorisation, _logInLog, _auditTrail, GetUserManagementValidator(), GetGroupManagementValidator(), LoggedInLastSummary);

            // Re-reads options after the console call returns, so the authentication plugin gets
            // whatever options are stored after the session.
            ApplyCurrentSecurityOptions();

        }

        //private
        private void ApplyCurrentSecurityOptions()
        {
            var currentOptions = _securityOptionsManagement.GetOptions();
            _authentication.ApplySecurityOptions(currentOptions);
        }

        //private
        private bool CheckUserPermissions(UserLevel level)
        {
            // Flags are checked in fixed priority (WindowsAdministrator, then
            // SecurityAdministrator, then SecurityWindowsAdministrator), and the first set flag
            // alone decides. Example: with WindowsAdministrator and SecurityAdministrator both
            // set, a UserAdministrator passes only when the process runs as a Windows
            // administrator.
            if (_userManagement.ConsoleAccess == SecurityLevels.None) return false;

            if ((_userManagement.ConsoleAccess & SecurityLevels.WindowsAdministrator) > 0)
            {
                return CheckCurrentUserIsWindowsAdministrator() && level != UserLevel.Guest;
            }

            if ((_userManagement.ConsoleAccess & SecurityLevels.SecurityAdministrator) > 0)
            {
                return level == UserLevel.SystemAdministrator || level == UserLevel.UserAdministrator;
            }

            if ((_userManagement.ConsoleAccess & SecurityLevels.SecurityWindowsAdministrator) > 0)
            {
                return level == UserLevel.SystemAdministrator && CheckCurrentUserIsWindowsAdministrator();
            }


            return false;
        }

        private bool CheckCurrentUserIsWindowsAdministrator()
        {
            // Tests the process's Windows account, not the application user, against the built-in
            // Administrators role.
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            var p = new WindowsPrincipal(user);
            return p.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Provides static display of Change Password dialog for the currently logged in user.
        /// If no one is logged in a log in is requested and an exception will be raised if it fails.
        /// </summary>
        /// <param name="force">Make change mandatory</param>
        /// <returns>Dialog result.</returns>
        public bool DisplayChangePassword(Object ownerWindowHandle, bool force)
        {
            // Uses DefaultConsole.
            return DisplayChangePassword(ownerWindowHandle, DefaultConsole, force);
        }
        /// <summary>
        /// Provides static display of Change Password dialog.
        /// </summary>
        /// <param name="force">Make change mandatory</param>
        /// <returns>Dialog result.</returns>
        public bool DisplayChangePassword(Object ownerWindowHandle, string userName, bool force)
        {
            // Uses DefaultConsole.
            return DisplayChangePassword(ownerWindowHandle, userName, DefaultConsole, force);
        }
        /// <summary>
        /// Provides static display of Change Password dialog.
        /// </summary>
        /// <param name="force">Make change mandatory</param>
        /// <returns>Dialog result.</returns>
        public bool DisplayChangePassword(Object ownerWindowHandle, IUserManagementConsole console, bool force)
        {
            // Logs in first when needed; unlike DisplayUserManagementConsole, that login is kept
            // after the dialog.
            if (LoggedInUser == null && !LogIn(ownerWindowHandle, console))
            {
                throw new SecurityManagerException("Only logged in users can change their passwords");
            }

            string userName = LoggedInUser.ToString();

            return DisplayChangePassword(ownerWindowHandle, userName, console, force);
        }
        /// <summary>
        /// Provides static display of Change Password dialog.
        /// </summary>
        /// <param name="force">Make change mandatory</param>
        /// <returns>Dialog result.</returns>
        public bool DisplayChangePassword(Object ownerWindowHandle, string userName, IUserManagementConsole console, bool force)
        {
            ValidateObjectState();

            if (_userManagement == null)
            {
                throw new SecurityManagerException("UserManagement is not implemented");
            }
            _authentication.ResetLogOutTimeOutTimer();

            // Fails if the management console, or another dialog that holds the session, is
            // already open. OnConsoleClosed releases the session.
            if (!_userManagement.TryStartEditingSession())
            {
                throw new SecurityManagerException("The Management Console is already open.");
            }

            ManagementConsoleConfiguration consoleConfiguration = BuildConsoleConfiguration(userName);

            console.Closed += OnConsoleClosed;
            _boundConsoles.Add(console);

            // Returns the dialog's result; a true force makes the change mandatory.
            return console.DisplayChangePassword(ownerWindowHandle, consoleConfiguration, null, force);
        }

        //private
        private Func<IEnumerable<IUserSettings>, string> GetUserManagementValidator()
        {
            return (users) =>
                {
                    // Example: if every SystemAdministrator is disabled or locked, the list is
                    // rejected with the message below; one enabled, unlocked SystemAdministrator
                    // makes it valid (null).
                    bool hasSystemAdministrator = users.Any(u => u.Level == UserLevel.SystemAdministrator &&
                                                                u.IsEnabled && !u.IsLocked);

                    return !hasSystemAdministrator ? ("At least one System Administrator should be enabled and not locked.") : null;
                };
        }

        //private
        private Func<IEnumerable<AuthorisationGroup>, string> GetGroupManagementValidator()
        {
            return (groups) =>
                {
                    // Only requires a non-empty group list; a null return means valid.
                    bool hasAGroup = groups.Any();

                    return !hasAGroup ? ("At least one group should be present.") : null;
                };
        }

        //private
        private void OnConsoleClosed(IUserSessionConsole console)
        {
            // Releases the editing session opened when the console was displayed, then detaches
            // the handler and forgets the console.
            _userManagement.CloseSession();

            console.Closed -= OnConsoleClosed;

            _boundConsoles.Remove(console);
        }

        //private
        private readonly List<IUserSessionConsole> _boundConsoles = new List<IUserSessionConsole>();
        private void CloseBindedConsoles()
        {
            // Closes each tracked console, then clears the list in one step.
            foreach (IUserSessionConsole console in _boundConsoles)
            {
                console.Close();
            }
            _boundConsoles.Clear();
        }

        /// <summary>
        /// Security warning manager. Allows to listen for warnings and render them accordingly.
        /// </summary>
        public event Action<SecurityWarning> SecurityWarning
        {
            // Forwards to the private event, whose empty initial delegate lets
            // RaiseSecurityWarning invoke it without a null check.
            add { SecurityWarningImpl += value; }
            remove { SecurityWarningImpl -= value; }
        }
        private event Action<SecurityWarning> SecurityWarningImpl = delegate {};
        /// <summary>
        /// Raises a security warning event.
        /// Can be used by management plugins to signal warnings to a client system.
        /// </summary>
        /// <param name="warning">Warning to raise</param>
        private void RaiseSecurityWarning(SecurityWarning warning)
        {
            // Raised, for example, when auto-login credentials fail before falling back to
            // interactive login.
            SecurityWarningImpl(warning);
        }


        //private 
        private bool _isDisposed = false;
        /// <summary>
        /// Disposes all managed resources and performs any cleanup if necessary.
        /// </summary>
        public void Dispose()
        {
            // Runs its body at most once and disposes only the authentication plugin; the other
            // plugins are not disposed here.
            if (!_isDisposed)
            {
                if (_authentication != null)
                {
                    _authentication.Dispose();
                }

                _isDisposed = true;

                // Once disposed, the finalizer no longer needs to run.
                GC.SuppressFinalize(this); 
            }
        }
        
        //private 
        private void ValidateObjectState()
        {
            // Called at the start of disposal-sensitive members, and indirectly by any member that
            // reads LoggedInUser.
            if (_isDisposed) throw new ObjectDisposedException("", "Cannot access a disposed object");
        }

    }
}
