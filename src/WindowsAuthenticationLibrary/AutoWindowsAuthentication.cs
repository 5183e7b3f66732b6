/*
 * Logs in a configured user name without prompting. Initialise stores the name, and AutoLogIn
 * hands the inherited LogIn a callback that builds credentials from it. LogOut clears the session
 * without the confirmation or Windows sign-out that the base class performs. Initialise must run
 * before AutoLogIn, or the callback is built from an unset DefaultUserName.
 */
using System;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.Security.Common;
using System.Security.Principal;

namespace WindowsAuthenticationLibrary
{
    public class AutoWindowsAuthentication : WindowsAuthentication, IDefaultCredentialsContainer
    {
        /// <summary>
        /// Supplies DefaultUserName in place of the Windows account name; AutoLogIn logs in with it.
        /// </summary>
        private UserCredentials? GetUserCredentials()
        {
            return new UserCredentials(DefaultUserName, ""); ;
        }

        /// <summary>
        /// The name is captured before LoggedInUser is cleared so that the logout event can still
        /// report which user left.
        /// </summary>
        public override void LogOut()
        {
            if (LoggedInUser == null)
                throw new InvalidOperationException("User was not logged in");

            var prevUserName = LoggedInUser.ToString();
            LoggedInUser = null;            
            RaiseLogOut(prevUserName, LogOutType.UserLogOut);            
        }

        #region IDefaultCredentialsContainer Members

        public string DefaultUserName
        {
            get;
            private set;
        }

        public string DefaultPassword
        {
            get;
            private set;
        }

        void IDefaultCredentialsContainer.Initialise(string defaultUserName, string defaultPassword)
        {
            DefaultUserName = defaultUserName;
        }

        bool IDefaultCredentialsContainer.AutoLogIn()
        {
            string providedUserName;
            // The callback ignores the window handle that LogIn passes, and null is passed as that
            // handle anyway.
            var logInResult = LogIn(state => GetUserCredentials(), null, out providedUserName);
            // LogIn returns null on success and a message on failure, so an empty result means the
            // user is now logged in.
            return string.IsNullOrEmpty(logInResult);
        }

        #endregion
    }
}
