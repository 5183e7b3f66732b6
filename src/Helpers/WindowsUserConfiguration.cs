using System.Linq;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.XmlAuthentication;

// ReSharper disable once CheckNamespace
namespace Helpers
{
    #region		local types implementations

    #region		local classes implementations

    internal class WindowsUsersGateway
        : NormeRex.Security.XmlAuthentication.UsersGatewayBase
    {
        #region		construction and destruction methods
        
        #region		public

        /// <summary>
        /// Creates new instance of WindowsUsersGateway class.
        /// </summary>
        /// <param name="accounts">Windows accounts gateway.</param>
        /// <param name="db">Database gateway.</param>
        /// <param name="log">Logging gateway.</param>
        public WindowsUsersGateway(
            IWindowsAccounts accounts,
            IWinUsers db,
            NormeRex.PlugIns.Logging.ILog log
            )
            : base(accounts, db, log)
        {
            
        }

        #endregion	public methods

        #endregion	construction and destruction methods
        
        #region		public properties

        /// <summary>
        /// Gets user related to the current identity.
        /// </summary>
        private UsersUser Current
        {
            get;
            set;
        }

        #endregion	public properties
        
        #region		protected properties

        /// <summary>
        /// Gets collection of users.
        /// </summary>
        protected override System.Collections.Generic.ICollection<UsersUser> Collection
        {
            get
            {
                // The collection is rebuilt on every read, so the current user is placed again
                // each time.
                return this.GetCollection();
            }
        }

        #endregion	protected properties

        #region		public members

        /// <summary>
        /// Initializes object with config data.
        /// </summary>
        /// <param name="config">Config object.</param>
        public override void Init(Users config)
        {
            base.Init(config);
            // Current depends on the configuration applied by base.Init, so it must be fetched
            // afterwards.
            this.Current = this.FetchCurrentUser();
        }
        
        #endregion	public members
        
        #region         base class overrides

        #region         XmlUserConfigurationBase<Users> overrides

        /// <summary>
        /// Get users.
        /// </summary>
        protected override UsersInternalBuildResult BuildUsers()
        {
            // The results are materialized once so the lazy enumeration and its identity lookups
            // run a single time.
            var users = this.GetUserBuildResults().ToArray();
            
            return new UsersInternalBuildResult(users, true, true);
        }

        #endregion      XmlUserConfigurationBase<Users> overrides

        #region         IUserGateway overrides

        /// <summary>
        /// Fetches user with specified name.
        /// </summary>
        /// <param name="identityName">User name.</param>
        /// <param name="credentials">optional user credentials.</param>
        /// <returns>The User object if found, otherwise null.</returns>
        public override UsersUser FetchUser(string identityName, UserCredentials? credentials)
        {
            // The cached current user is answered without an account lookup; any other name goes
            // to the accounts gateway, and a null result from it yields null.
            return UserComparer.AreIdentityNameEqual(this.Current?.UserName, identityName)
                ? this.Current
                : this.FetchUserPrivate(
                    this.Accounts.FindIdentity(identityName, this.Credentials)
                    );
        }

        #endregion      IUserGateway overrides

        #endregion      base class overrides
        
        #region         private                

        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <returns>The current user object if found, otherwise nothing.</returns>
        private UsersUser FetchCurrentUser()
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            this.Log.Trace(
                $"{this.GetType()}.{nameof(this.FetchCurrentUser)}",
                NullExceptionHolder.Value
                );

            var id = this.Accounts.GetCurrentUser();
                    
            // A missing current account stops initialization with a SecurityException rather than
            // leaving Current null.
            if (id == null)
            {
                throw new System.Security.SecurityException(
                    "The current Windows account could not be accessed."
                    );
            }

            var user = this.FetchUserPrivate(id);
                    
            return user;
        }

        /// <summary>
        /// Returns users enumerator.
        /// </summary>
        private System.Collections.Generic.IEnumerable<UserBuildResult> GetUserBuildResults()
        {
            // Local administrators are appended after the configured users, so a configured entry
            // comes first when both name the same account.
            foreach (var usr in this.RawCollection.Concat(this.GetLocalAdminsIfConfigured()))
            {
                var id = this.FindUserIdentity(usr);

                // UpdateProperties runs only when an identity was found; its result marks the
                // entry as changed in this build.
                var isJustUpdated = id != null && usr.UpdateProperties(id, this.UserDomainName);
            
                // Entries with no matching identity are kept only when they carry a name with a
                // missing or temporary id; every entry, found or not, must also fit the account
                // mode or be a system administrator.
                if (id == null
                    && !HasTemporaryId(usr)
                    || !this.IsUserCompatible(usr)
                    )
                {
                    continue;
                }
                
                // The last flag is true only when an identity was found and it lacks extended
                // properties; unmatched entries kept by name pass false.
                yield return new UserBuildResult(usr, isJustUpdated, id != null && !id.HasExtendedProps);
            }
        }

        /// <summary>
        /// Fetches specified user.
        /// </summary>
        /// <param name="id">User identity.</param>
        /// <returns>Specified user if found, otherwise nothing.</returns>
        private UsersUser FetchUserPrivate(ISecurityIdentity id)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            this.Log.Trace(
                $"{this.GetType()}.{nameof(this.FetchUserPrivate)}({id})",
                NullExceptionHolder.Value
                );

            if (id == null)
            {
                return null;
            }

            var name = Identity.GetIdentityName(id, this.UserDomainName);
            
            if (Str.E(name))
            {
                return null;
            }

            var q = this.GetUserByName(name);
            
            if (q == null)
            {
                // An account with no configured entry still gets a user, built from settings
                // derived from its identity.
                q = UserBuilder.ConvertToUser(this.CreateUserSettings(id));
            }
            
            if (q != null)
            {
                // Both configured and newly built users are refreshed from the identity, so
                // returned properties follow the Windows account.
                q.UpdateProperties(id, this.UserDomainName);
            }
                    
            return q;
        }

        /// <summary>
        /// Fetches identity of specified user.
        /// </summary>
        /// <param name="u">User object.</param>
        /// <returns>Specified identity if success, otherwise nothing.</returns>
        private ISecurityIdentity FindUserIdentity(UsersUser u)
        {
            var name = this.GetIdentityName(u);
            
            var isEmpty = Str.E(name);
            
            var isRoot = HasTemporaryId(u);
            
            // An entry with no identity name is matched by its id, except a named entry with a
            // temporary or missing id, which is bound to the current identity instead.
            return isEmpty
                ? isRoot
                    ? this.Accounts.GetCurrentUser()
                    : this.Accounts.FindIdentityById(u.UserId, this.UserDomainName, this.Credentials)
                : this.FindIdentity(name);
        }

        /// <summary>
        /// Checks if user is compatible with user management type.
        /// </summary>
        /// <param name="u">User object.</param>
        private bool IsUserCompatible(UsersUser u)
        {
            // A system administrator is accepted even when the name falls outside the local or
            // domain account mode.
            var isCompatible = this.IsUserNameCompatible(u.UserName)
                               || this.IsSysAdmin(u.UserName);
            
            this.Log.Trace(
                $"{this.GetType()}.{nameof(this.IsUserCompatible)}: {u.UserName};{u.UserId} compatibility: {isCompatible}.",
                NullExceptionHolder.Value
                );
            
            return isCompatible;
        }

        /// <summary>
        /// Returns true if user has a name but no id or a temporary id.
        /// </summary>
        /// <param name="u">User object.</param>
        private static bool HasTemporaryId(UsersUser u)
        {
            // A user without a name never counts as temporary, whatever its id.
            return !Str.E(u.UserName) && (Str.E(u.UserId) || UserIds.IsTempId(u.UserId));
        }

        /// <summary>
        /// Returns true if user name is compatible with user management type.
        /// </summary>
        /// <param name="n">User name.</param>
        private bool IsUserNameCompatible(string n)
        {
            // An empty name fits neither account mode.
            if (Str.E(n))
            {
                return false;
            }
            
            var id = new NormeRex.Security.Common.UserIdentity(n, this.UserDomainName);

            // Both modes can be on at once; a name then fits if it is either local or in the
            // configured user domain.
            if (this.IsLocalUserManagement
                && WinContext.IsContextLocal(id.Domain))
            {
                return true;
            }
            
            if (this.IsDomainUserManagement
                && WinContext.AreDomainsEqual(this.UserDomainName, id.Domain))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns users collection.
        /// </summary>
        private System.Collections.Generic.ICollection<UsersUser> GetCollection()
        {
            // switch current user to first entry
            
            var isCurrentHead = this.Current == null
                                || this.RawCollection.Any(
                                    usr => Str.Cmpi(this.Current?.UserId, usr.UserId)
                                    );
            
            // When the current user's id is absent from the raw list, it is put first in a new
            // array; otherwise the raw list is returned as is. A null Current also returns the raw
            // list.
            return isCurrentHead
                ? this.RawCollection
                : new[] {this.Current}.Concat(this.RawCollection).ToArray();
        }

        /// <summary>
        /// Gets default role.
        /// </summary>
        /// <param name="isSysAdmin">true for sysadmin.</param>
        /// <returns>User role.</returns>
        protected override UserLevel GetDefaultLevel(bool isSysAdmin)
        {
            // Administrators default to the Administrator role and everyone else to User.
            return isSysAdmin
                ? UserLevel.SystemAdministrator
                : UserLevel.User;
        }

        #endregion      private
    }
    #endregion locals implementations
    #endregion locals implementations
}
