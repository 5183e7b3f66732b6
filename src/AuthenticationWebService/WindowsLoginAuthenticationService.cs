/*
 * Backs the service with Windows login: one object supplies both authentication and user
 * management, and a login hands the credentials to it and then runs its automatic log-in.
 */
using NormeRex.PlugIns.Interfaces.Security;
using WindowsAuthenticationLibrary;

namespace AuthenticationWebService
{
    public sealed class WindowsLoginAuthenticationService : AuthenticationServiceBase
    {
        private readonly AutoWindowsAuthentication _authImplementation = new AutoWindowsAuthentication();

        public WindowsLoginAuthenticationService()
        {
            // Subscribing here routes every log-out, whatever its cause, to the base class's
            // client notification.
            Authentication.LoggedOut += OnLoggedOut;
        }

        protected override XmlAuthenticationLibrary.SimpleXmlAuthentication Authentication
        {
            get { return _authImplementation; }
        }

        protected override IUserManagement UserManagement
        {
            get { return _authImplementation; }
        }

        /// <summary>
        /// Credentials are set through the IDefaultCredentialsContainer interface before AutoLogIn
        /// uses them. The result is null on success and non-null on failure.
        /// </summary>
        public override string LogInUser( string userName, string password )
        {
            ( (IDefaultCredentialsContainer)_authImplementation ).Initialise( userName, password );

            string error;
            bool success = _authImplementation.AutoLogIn( out error );

            return success ? null : "error (to be changed)";
        }
    }
}
