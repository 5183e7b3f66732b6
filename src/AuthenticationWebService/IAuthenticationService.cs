/*
 * Defines the session-based duplex WCF contract, with one-way and request-reply operations, and
 * the callback clients must implement to learn of log-outs. One-way operations return to the
 * caller at once, so no result or fault reaches it; request-reply operations declare
 * AuthenticationExceptionDetails as their fault type. Operations that change users take a client
 * id that the service checks against single-editor access.
 */
using System;
using System.ServiceModel;
using System.Security.Authentication;
using Common.WebServiceTypes;
using NormeRex.PlugIns.Interfaces.Security;

namespace AuthenticationWebService
{
    /// <summary>
    /// Sessions are required because the callback channel is tied to the client's session.
    /// </summary>
    [ServiceContract( SessionMode = SessionMode.Required, CallbackContract = typeof( IXmlAuthenticationServiceCallback ) )]
    [ServiceKnownType( typeof( ExceptionType ) )]
    public interface IAuthenticationService
    {
        /// <summary>
        /// One-way, so the client gets no confirmation that registration succeeded.
        /// </summary>
        [OperationContract( IsOneWay = true )]
        void RegisterClient( string windowsUserName );

        [OperationContract( IsOneWay = true )]
        void UnregisterClient();

        /// <summary>
        /// Request-reply, so faults raised by the service reach the caller as FaultException of
        /// AuthenticationExceptionDetails.
        /// </summary>
        [OperationContract( IsOneWay = false ),
        FaultContract( typeof( AuthenticationExceptionDetails ) )]
        string GetLoggedInUserName();

        [OperationContract( IsOneWay = false ),
        FaultContract( typeof( AuthenticationExceptionDetails ) )]
        string LogInUser( string userName, string password );

        /// <summary>
        /// One-way, so a fault thrown by the service's log-out is never seen by the caller.
        /// </summary>
        [OperationContract( IsOneWay = true )]
        void LogOut();

        /// <summary>
        /// One-way, so a bad configuration path is not reported to the caller.
        /// </summary>
        [OperationContract( IsOneWay = true )]
        void Initialise( string configPath );

        [OperationContract( IsOneWay = true )]
        void ApplySecurityOptions( int logOutTimeOut, bool encryptPassword, string encryptionKey );

        [OperationContract( IsOneWay = true )]
        void ResetLogOutTimeOutTimer();

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        UserSettings[] GetUsers();

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        UserSettings GetUserSettings( string userName );

        /// <summary>
        /// Returns whether this client id obtained editing rights; the same id must be passed to
        /// the user-changing calls below.
        /// </summary>
        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        bool TryGetEditingRights( Guid clientId );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void CloseSession( Guid clientId );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void CreateUser( Guid clientId, UserSettings userSettings );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void UpdateUser( Guid clientId, UserSettings userSettings );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void SetUserPassword( Guid clientId, string userName, string oldPassword, string newPassword );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void SetUserEnabledState( Guid clientId, string userName, bool state );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void SetUserLockedState( Guid clientId, string userName, bool state );

        [OperationContract, FaultContract( typeof( AuthenticationExceptionDetails ) )]
        void SetUserLoginSummary( Guid clientId, string userName, string lastLoginAttempt );
    }

    /// <summary>
    /// Implemented by clients and invoked by the service for every log-out, with the user name and
    /// the kind of log-out.
    /// </summary>
    public interface IXmlAuthenticationServiceCallback
    {
        [OperationContract( IsOneWay = true )]
        void OnLoggedOut( string userName, LogOutType logOutType );        
    }
}
