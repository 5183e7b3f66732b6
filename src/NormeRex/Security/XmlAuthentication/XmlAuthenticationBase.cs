using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Use this class to create custom implementations of IAuthentication.
    /// </summary>
    public abstract class XmlAuthenticationBase : IAuthentication
    {
        #region Fields

        private string _loggedInIdentityName;
        private string _loggedInUserName;
        private string _loggedInUserId;
        private PolicyValidator _policyValidator;
        private bool _isSuspended;

        private readonly IDependencyContainer _container;
        private readonly ILog _log;
        private readonly IPrimitiveStorage _primitiveStorage;
        private readonly IWinUsers _winUsers;
        private readonly IMessageBoxManager _messageBoxManager;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The container must be non-null because every shared service below is resolved from it
        /// once here, and derived classes reach those services only through the protected
        /// properties.
        /// </summary>
        public XmlAuthenticationBase(IDependencyContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));

            _primitiveStorage = container.Resolve<IPrimitiveStorage>();
            _winUsers = container.Resolve<IWinUsers>();
            // This goes through the Container property, which already returns the field assigned
            // above, so the resolve order here does not matter.
            _messageBoxManager = Container.Resolve<IMessageBoxManager>();
            _log = container.Resolve<ILog>();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the identity name (domain name preceded by backslah) associated with the currently logged in user, empty string if not logged in user
        /// </summary>
        public string LoggedInIdentityName
        {
            get { return _loggedInIdentityName; }
            private set { _loggedInIdentityName = value; }
        }

        /// <summary>
        /// Gets the user name associated with the currently logged in user, empty string if not logged in user
        /// </summary>
        public string LoggedInUserName
        {
            get { return _loggedInUserName; }
            private set { _loggedInUserName = value; }
        }

        /// <summary>
        /// Gets the user Id associated with the currently logged in user, empty string if not logged in user
        /// </summary>
        public string LoggedInUserId
        {
            get { return _loggedInUserId; }
            private set { _loggedInUserId = value; }
        }

        /// <summary>
        /// Gets a value indicating whether current user is logged in
        /// </summary>
        protected bool IsLoggedIn
        {
            // The logged-in state is derived only from the user name, so after ClearLoggedInUser
            // sets it to an empty string this reports false. Before any sign-in the fields are
            // still null, and the result then depends on E handling null.
            get { return !LoggedInUserName.E(); }
        }

        private PolicyValidator PolicyValidator
        {
            get { return _policyValidator; }
            set { _policyValidator = value; }
        }

        /// <summary>
        /// Suspension is only stored here; nothing in this class reads it, and the internal setter
        /// leaves it to code in the same assembly to change it.
        /// </summary>
        internal bool IsSuspended
        {
            get { return _isSuspended; }
            set { _isSuspended = value; }
        }

        #endregion Properties

        #region Properties - Abstract

        /// <summary>
        /// Implement this in derived class to do cleanup
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Gets a value indicating wether the current implementation supports session mode
        /// </summary>
        public abstract bool IsSessionSupported { get; }

        /// <summary>
        /// Performs any additional initialization
        /// </summary>
        /// <returns>true if initialized successfully, false otherwise</returns>
        public abstract bool Init();

        /// <summary>
        /// Gets a container (provided by client) that implements IDependencyContainer
        /// </summary>
        protected IDependencyContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Gets an instance of ILog (provided by client)
        /// </summary>
        protected ILog Log
        {
            get { return _log; }
        }

        /// <summary>
        /// Gets an instance of IPrimitiveStorage (provided by client)
        /// </summary>
        protected IPrimitiveStorage PrimitiveStorage
        {
            get { return _primitiveStorage; }
        }

        /// <summary>
        /// Gets an instance of IWinUser (provided by client)
        /// </summary>
        protected IWinUsers WinUsers
        {
            get { return _winUsers; }
        }

        /// <summary>
        /// Gets an instance of IMessageBoxManager (provided by client)
        /// </summary>
        protected IMessageBoxManager MessageBoxManager
        {
            get { return _messageBoxManager; }
        }

        #endregion Properties - Abstract

        #region Methods - Abstract

        /// <summary>
        /// Called at the time security options are applied, maybe the most appropriate opportunity to do any
        /// security specific maintenance
        /// </summary>
        /// <param name="securityOptions">An instance of SecurityOptions whose properties implementor may read and apply</param>
        public abstract void ApplySecurityOptions(ISecurityOptions securityOptions);

        /// <summary>
        /// Logs the user in
        /// </summary>
        /// <param name="logInAsAnonymous">true if requesting to login anonymously</param>
        public abstract Task<bool> LogIn(bool logInAsAnonymous, bool requestOnly = false);

        /// <summary>
        /// Logs the user out
        /// </summary>
        public abstract Task<bool> LogOut();

        /// <summary>
        /// Resets log out time out (user inactivity time out) timer
        /// </summary>
        public abstract void ResetLogOutTimeOutTimer();

        /// <summary>
        /// Validates the state
        /// </summary>
        public abstract bool ValidateState();

        /// <summary>
        /// Authenticates the user, use IsDelegated property check for the validity
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>A value indicating whether the user has been authenticated</returns>
        public abstract bool Authenticate(string username, string password);

        /// <summary>
        /// Gets a value indicating whether currently logged in user has been authenticated using delegated credentials (i.e. Authenticate method has been invoked)
        /// </summary>
        public abstract bool IsDelegated { get; }

        /// <summary>
        /// Gets a value indicating whether identity's associated windows account password has expired
        /// </summary>
        /// <param name="identityName">Identity (domain name preceded by backslash) whose password expiration needs to check</param>
        public abstract bool IsPasswordExpired(string identityName);

        #endregion Methods - Abstract

        #region Methods - Public
        
        /// <summary>
        /// Used to set/unset an optional policy validator delegate
        /// </summary>
        /// <param name="policyValidator">Null (default) to unset or an instance of a PolicyValidator</param>
        public virtual void SetPolicyValidator(PolicyValidator policyValidator)
        {
            // Passing null removes any validator that was set before, after which ValidatePolicies
            // returns true for every user.
            PolicyValidator = policyValidator;
        }

        #endregion Methods - Public

        #region Methods - Virtual

        /// <summary>
        /// Sets the currently logged (in) user
        /// </summary>
        /// <param name="userIdentityName">User's identity name</param>
        /// <param name="userId">User's id</param>
        protected void SetLoggedInUser(string userIdentityName, string userId)
        {
            // The identity name and id are written to the debug log as they are passed in,
            // including null values.
            Log.Debug("SetLoggedInUser(" + userIdentityName + ", " + userId + ")", null);

            string loginDomainName;
            string userName;
            // Only the user name part of the parsed identity is kept; the domain output is
            // discarded. All three fields are assigned together so the name, user name and id
            // always describe the same sign-in.
            Identity.ParseIdentityName(userIdentityName, out userName, out loginDomainName);

            LoggedInIdentityName = userIdentityName;
            LoggedInUserName = userName;
            LoggedInUserId = userId;
        }

        /// <summary>
        /// Clears login information
        /// </summary>
        protected void ClearLoggedInUser()
        {
            Log.Debug("ClearLoggedInUser", null);

            // Empty strings are used rather than null, matching the documented "empty string if
            // not logged in user" contract of the three public properties.
            LoggedInIdentityName = "";
            LoggedInUserName = "";
            LoggedInUserId = "";
        }

        /// <summary>
        /// Used to validates individual policies
        /// </summary>
        /// <param name="identityName">Users identity name that is being validated</param>
        /// <param name="userId">Users id</param>
        /// <returns>true (if validator is not set) or if the policy is valid</returns>
        protected bool ValidatePolicies(string identityName, string userId)
        {
            // With no validator set, every policy check passes, so callers must not treat true as
            // proof that a policy was evaluated.
            return _policyValidator != null ? _policyValidator(identityName, userId) : true;
        }

        /// <summary>
        /// Used to raise UserStateChanged event to the client
        /// </summary>
        /// <param name="args">An instance of UserStateChangedEventArgs that contains current authenticated user's information</param>
        protected void RaiseUserStateChanged(UserStateChangedEventArgs args)
        {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException. The event is read twice, so a handler removed between the
            // check and the call can still leave it null.
            if (UserStateChanged == null)
                return;
            
            UserStateChanged(this, args);
        }

        /// <summary>
        /// Event handler to be called by the client when current user's information changes
        /// </summary>
        public event EventHandler<UserStateChangedEventArgs> UserStateChanged;

        #endregion Methods - Virtual
    }
}
