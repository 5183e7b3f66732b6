/*
 * Exposes an authentication and user-management service through WCF, forwarding each call to the
 * Authentication and UserManagement objects that a derived class supplies. One instance serves
 * every client, so the callback list, the current Windows user and the single-editor state are
 * shared across all sessions. Clients call RegisterClient to get log-out notifications; a
 * LoggedOut event wired up by the derived class reaches OnLoggedOut, which closes any editor
 * session and then calls back every registered client. User-changing calls first pass the client
 * id to ValidateClient, and most failures are turned into typed faults by GetExceptionDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.IO;
using Common;
using Common.WebServiceTypes;
using NormeRex.PlugIns.Interfaces.Security;
using NormeRex.Security.Common.Exceptions;
using SecurityOptions = SecurityManagementLibrary.SecurityOptions;
using XmlAuthenticationLibrary;

namespace AuthenticationWebService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, 
        IncludeExceptionDetailInFaults = true), 
        KnownType(typeof(ExceptionType))]
    public abstract class AuthenticationServiceBase : IAuthenticationService
    {
        /// <summary>
        /// Windows user name of the latest RegisterClient call; a different name arriving later
        /// forces a log-out.
        /// </summary>
        private string _currentWindowsUser;
        /// <summary>
        /// One instance per service, so it is shared by every client because the service runs as a
        /// single instance.
        /// </summary>
        private readonly SingleEditorAccess _singleEditorAccess = new SingleEditorAccess();
        /// <summary>
        /// Callback channels of registered clients, kept without duplicates; channels that fail
        /// during a notification are removed.
        /// </summary>
        private readonly List<IXmlAuthenticationServiceCallback> _callbacks = new List<IXmlAuthenticationServiceCallback>();

        /// <summary>
        /// Both derived classes return the same object here and from UserManagement.
        /// </summary>
        protected abstract SimpleXmlAuthentication Authentication { get; }
        protected abstract IUserManagement UserManagement { get; }

        /// <summary>
        /// Adding the caller's channel before VerifyWindowsUser means it is already registered when
        /// a log-out it triggers raises the callback.
        /// </summary>
        public void RegisterClient( string windowsUserName )
        {
            IXmlAuthenticationServiceCallback callback = OperationContext.Current.GetCallbackChannel<IXmlAuthenticationServiceCallback>();

            if( !_callbacks.Contains( callback ) )
            {
                _callbacks.Add( callback );
            }

            VerifyWindowsUser( windowsUserName );
        }

        /// <summary>
        /// Example: "A" registered and logged in, then "B" registers, so the logged-in user is
        /// logged out and "B" is stored. On the first registration, or for the same name, nothing
        /// is logged out.
        /// </summary>
        private void VerifyWindowsUser(string windowsUserName)
        {
            if( !String.IsNullOrEmpty( _currentWindowsUser ) && ( _currentWindowsUser != windowsUserName ) &&
                ( Authentication.LoggedInUser != null ) )
            {
                try
                {
                    // Any failure here is ignored, so registration never fails because of the
                    // log-out.
                    Authentication.LogOut();
                }
                catch
                {
                }
            }

            _currentWindowsUser = windowsUserName;
        }

        /// <summary>
        /// Removing is skipped when the channel was never registered, so unregistering twice is
        /// harmless.
        /// </summary>
        public void UnregisterClient()
        {
            IXmlAuthenticationServiceCallback callback = OperationContext.Current.GetCallbackChannel<IXmlAuthenticationServiceCallback>();

            if( _callbacks.Contains( callback ) )
            {
                _callbacks.Remove( callback );
            }
        }

        public string GetLoggedInUserName()
        {
            try
            {
                // The "as" cast yields null when nobody is logged in or LoggedInUser is not a
                // string.
                return Authentication.LoggedInUser as string;
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public abstract string LogInUser( string userName, string password );

        public virtual void LogOut()
        {
            try
            {
                // The inner catch makes logging out when nobody is logged in a no-op; any other
                // exception becomes a typed fault.
                try
                {
                    Authentication.LogOut();
                }
                catch ( UserNotLoggedInException )
                {
                }
            }
            catch( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void Initialise( string configPath )
        {
            // Relative paths are resolved against the application base folder: "auth.xml" becomes
            // BaseDirectory\auth.xml, while a rooted path is used as given.
            string configPath2 = Path.IsPathRooted(configPath) ? configPath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configPath);
            Authentication.Initialise( configPath2 );
        }

        public void ApplySecurityOptions( int logOutTimeOut, bool encryptPassword, string encryptionKey )
        {
            // Only the log-out timeout and the encryption settings come from the caller; every
            // other numeric option is passed as 0.
            Authentication.ApplySecurityOptions( new SecurityOptions( 0, logOutTimeOut, 0, 0, 0, encryptPassword, encryptionKey ) );
        }

        public void ResetLogOutTimeOutTimer()
        {
            Authentication.ResetLogOutTimeOutTimer();
        }

        /// <summary>
        /// Any open editor session is closed before the clients are told about the log-out.
        /// </summary>
        protected void OnLoggedOut( object sender, LogOutEventArgs e )
        {
            if( _singleEditorAccess.IsSessionOpened )
            {
                _singleEditorAccess.CloseSession();
            }

            RaiseLogOutCallback( e.User.ToString(), e.Type );
        }

        private void RaiseLogOutCallback( string userName, LogOutType logOutType )
        {
            // Failed channels are collected first and removed afterwards, because removing from
            // _callbacks while enumerating it would throw InvalidOperationException.
            List<IXmlAuthenticationServiceCallback> deadChannelList = new List<IXmlAuthenticationServiceCallback>();

            foreach( IXmlAuthenticationServiceCallback callback in _callbacks )
            {
                try
                {
                    callback.OnLoggedOut( userName, logOutType );
                }
                catch ( Exception )
                {
                    // A client whose callback throws is treated as gone; other clients are still
                    // notified.
                    deadChannelList.Add( callback );
                }
            }

            // remove the dead channels from the list
            foreach( IXmlAuthenticationServiceCallback deadChannel in deadChannelList )
            {
                _callbacks.Remove( deadChannel );
            }
        }

        public UserSettings[] GetUsers()
        {
            try
            {
                // Each user record is copied into a serialisable UserSettings for the reply.
                return UserManagement.GetUsers().Select( u => new UserSettings( u ) ).ToArray();
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public UserSettings GetUserSettings(string userName)
        {
            try
            {
                // Getting settings for an unknown name may add it, as the method name says; a null
                // result is returned to the client as null.
                var userSettings = UserManagement.GetOrAddUserSettings( userName );
                return ( userSettings == null ) ? null : new UserSettings( userSettings );
            }
            catch ( Exception exc ) 
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public bool TryGetEditingRights( Guid clientId )
        {
            // Exceptions here are not converted into AuthenticationExceptionDetails faults.
            return _singleEditorAccess.TryGetEditingRights( clientId );
        }

        public void CloseSession( Guid clientId )
        {
            try
            {
                _singleEditorAccess.CloseSession();
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void CreateUser( Guid clientId, UserSettings userSettings )
        {
            try
            {
                // ValidateClient runs first, so the user change only happens when it does not
                // throw. The same order holds in every method below that takes a clientId.
                _singleEditorAccess.ValidateClient( clientId );
                UserManagement.CreateUser( userSettings );
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void UpdateUser( Guid clientId, UserSettings userSettings )
        {
            try
            {
                _singleEditorAccess.ValidateClient( clientId );
                // The user to update is looked up by the UserName carried inside the settings
                // object.
                UserManagement.UpdateUser( userSettings.UserName, userSettings );
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void SetUserPassword( Guid clientId, string userName, string oldPassword, string newPassword )
        {
            try
            {
                _singleEditorAccess.ValidateClient( clientId );
                UserManagement.SetUserPassword( userName, oldPassword, newPassword );
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void SetUserEnabledState( Guid clientId, string userName, bool state )
        {
            try
            {
                _singleEditorAccess.ValidateClient( clientId );
                UserManagement.SetUserEnabledState( userName, state );
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void SetUserLockedState( Guid clientId, string userName, bool state )
        {
            try
            {
                _singleEditorAccess.ValidateClient( clientId );
                UserManagement.SetUserLockedState(userName, state );
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        public void SetUserLoginSummary( Guid clientId, string userName, string lastLoginAttempt )
        {
            try
            {
                _singleEditorAccess.ValidateClient( clientId );
                UserManagement.SetUserLoginSummary( userName, lastLoginAttempt );
            }
            catch ( Exception exc )
            {
                throw new FaultException<AuthenticationExceptionDetails>( GetExceptionDetails( exc ) );
            }
        }

        /// <summary>
        /// Any exception starts as Unexpected with its message kept. The "is" checks also match
        /// derived types, so subclasses of the three known exceptions get the matching type.
        /// </summary>
        protected AuthenticationExceptionDetails GetExceptionDetails( Exception exc )
        {
            var details = new AuthenticationExceptionDetails { Type = ExceptionType.Unexpected, Message = exc.Message };

            if ( exc is ObjectNotInitialisedException )
            {
                details.Type = ExceptionType.NotInitialised;
            }

            if ( exc is UserAlreadyLoggedInException )
            {
                details.Type = ExceptionType.UserAlreadyLoggedIn;
            }

            if ( exc is UserNotLoggedInException )
            {
                details.Type = ExceptionType.UserNotLoggedIn;
            }

            return details;
        }
    }
}
