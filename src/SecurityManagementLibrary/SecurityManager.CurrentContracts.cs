using System;
using NormeRex.PlugIns.Interfaces.Security;

namespace SecurityManagementLibrary
{
    /// <summary>
    /// The security manager's joins to the current security contracts: the module's session state
    /// changes, its interactive log in and the management console's configuration.
    /// </summary>
    public partial class SecurityManager
    {
        /// <summary>
        /// A log out of the module (by the user or by the session time-out) is handled as a log out event.
        /// </summary>
        private void OnAuthenticationUserStateChanged(object sender, UserStateChangedEventArgs e)
        {
            if (e.SessionState == SessionChangedState.SessionAutoLogOutTimeOut)
            {
                OnAuthenticationLogOut(sender, new LogOutEventArgs(e.UserName, LogOutType.TimeOut));
            }
            else if (e.SessionState == SessionChangedState.LoggedOutFromSession)
            {
                OnAuthenticationLogOut(sender, new LogOutEventArgs(e.UserName, LogOutType.UserLogOut));
            }
        }

        /// <summary>
        /// Logs in through the module's own log in window. Returns null on success, else the failure
        /// message; the user name entered is taken from the module's log in failure event.
        /// </summary>
        private string LogInInteractively(out string providedUserName)
        {
            string failedUserName = null;
            string failureMessage = null;
            EventHandler<UserLogInFailedEventArgs> onFailed = (s, e) =>
            {
                failedUserName = e.UserName;
                failureMessage = e.ErrorMessage;
            };

            UserManagementAction(um => um.UserLogInFailed += onFailed);
            try
            {
                if (_authentication.LogIn(false, false))
                {
                    providedUserName = _authentication.LoggedInUser;
                    return null;
                }
            }
            finally
            {
                UserManagementAction(um => um.UserLogInFailed -= onFailed);
            }

            providedUserName = failedUserName;
            return failureMessage ?? "LogIn attempt failed.";
        }

        /// <summary>
        /// The console works on the user management and security options through the audited proxies
        /// when there is an audit trail.
        /// </summary>
        private ManagementConsoleConfiguration BuildConsoleConfiguration(string userName)
        {
            IUserManagement userManagement = _userManagement;
            ISecurityOptionsManagement securityOptionsManagement = _securityOptionsManagement;
            if (_auditTrail != null)
            {
                userManagement = new UserManagementProxy(_userManagement, _auditTrail, userName);
                securityOptionsManagement = new SecurityOptionsManagementProxy(_securityOptionsManagement, _auditTrail, userName);
            }

            return new ManagementConsoleConfiguration(userManagement, securityOptionsManagement, ResetLogOutTimeOutTimer, userName);
        }
    }
}
