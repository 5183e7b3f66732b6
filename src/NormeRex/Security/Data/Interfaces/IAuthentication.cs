using System;
using System.Threading.Tasks;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides globally available authentication service. Can be used by client applications.
    /// </summary>
    public interface IAuthentication: IDisposable
    {
        /// <summary>
        /// Name of the user currently logged in through this service.
        /// </summary>
        string LoggedInUserName { get; }

        /// <summary>
        /// Windows identity name of the logged-in user, which may differ from the application user
        /// name.
        /// </summary>
        string LoggedInIdentityName { get; }

        string LoggedInUserId { get; }

        /// <summary>
        /// True when sessions are coordinated through the authentication service rather than
        /// locally.
        /// </summary>
        bool IsSessionSupported { get; }

        /// <summary>
        /// Must be called before logging in; returns false when initialisation fails.
        /// </summary>
        bool Init();

        void ApplySecurityOptions(ISecurityOptions securityOptions);

        /// <summary>
        /// Validator consulted with identity name and user id to decide whether a login is allowed
        /// by policy.
        /// </summary>
        void SetPolicyValidator(PolicyValidator policyValidator);
        
        /// <param name="requestOnly">Default value is false</param>
        Task<bool> LogIn(bool logInAsAnonymous, bool requestOnly = false);

        /// <summary>
        /// Asynchronous; the result reports whether the logout completed.
        /// </summary>
        Task<bool> LogOut();

        /// <summary>
        /// Call on user activity so the inactivity timeout does not expire and log the session out.
        /// </summary>
        void ResetLogOutTimeOutTimer();

        /// <returns>True when ok, false otherwise</returns>
        bool ValidateState();

        /// <summary>
        /// Raised whenever the session changes state, including timeouts triggered by the service.
        /// </summary>
        event EventHandler<UserStateChangedEventArgs> UserStateChanged;


        /// <summary>
        /// Performs authentication by username and password
        /// </summary>
        /// <returns>True if successfull, false otherwise</returns>
        bool Authenticate(string username, string password);

        /// <summary>
        /// Returns true when authentication is performed through authentication service
        /// </summary>
        bool IsDelegated { get; }

        /// <summary>
        /// Checked by identity name, not by application user id.
        /// </summary>
        bool IsPasswordExpired(string identityName);
    }
}
