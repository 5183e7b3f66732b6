/*
 * Backs the service with XML-based login: one object supplies both authentication and user
 * management. A login stores the credentials as defaults and then runs LogIn, and log-out ignores
 * every failure.
 */
using System;
using System.ServiceModel;
using NormeRex.PlugIns.Interfaces.Security;
using Common;
using Common.WebServiceTypes;
using XmlAuthenticationLibrary;
using NormeRex.Security.Common.Exceptions;

namespace AuthenticationWebService
{
    public sealed class XmlLoginAuthenticationService : AuthenticationServiceBase
    {
        protected override SimpleXmlAuthentication Authentication
        {
            get { return _authImplementation; }
        }

        protected override IUserManagement UserManagement
        {
            get { return _authImplementation; }
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so this object exists when the
        /// constructor subscribes to its event.
        /// </summary>
        private readonly AutoSimpleXmlAuthentication _authImplementation = new AutoSimpleXmlAuthentication();

        public XmlLoginAuthenticationService()
        {
            // Routes every log-out to the base class, which closes the editor session and notifies
            // clients.
            Authentication.LoggedOut += OnLoggedOut;
        }

        public override string LogInUser( string userName, string password )
        {
            // Credentials reach the login only through these two properties, because LogIn gets
            // null as its first argument.
            _authImplementation.DefaultUserName = userName;
            _authImplementation.DefaultPassword = password;

            try
            {
                string message;
                // The returned name is passed to the client unchanged; the message is not used.
                // Failures become typed faults.
                string newUserName = Authentication.LogIn( null, out message );

                return newUserName;
            }
            catch( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        /// <summary>
        /// Unlike the base version, every exception is ignored here, not only
        /// UserNotLoggedInException, so this one-way call always completes normally.
        /// </summary>
        public override void LogOut()
        {
            try
            {
                try
                {
                    _authImplementation.LogOut();
                }
                catch ( UserNotLoggedInException )
                {
                }
            }
            catch( Exception )
            {
            }
        }
    }
}
