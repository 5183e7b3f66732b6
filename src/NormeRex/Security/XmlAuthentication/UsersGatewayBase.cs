/*
 * Drives the rebuild of the user collection. A subclass supplies raw user entries, and the base
 * drops repeated identity names, fills in missing groups, and writes the result back to the
 * configuration only when something changed. Build stores the caller's credentials before
 * building, and identity lookups read them, so lookups use the credentials of the latest build.
 * Builds on one instance run one at a time under a lock, and an exception is logged and turned
 * into a failure result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    public abstract class UsersGatewayBase : UserConfigurationBase
    {
        /// <summary>
        /// Holds the credentials from the most recent Build; only Build sets it, through the
        /// private setter.
        /// </summary>
        private UserCredentials? _credentials;
        private readonly IWindowsAccounts _accounts;
        private readonly IWinUsers _winUsers;
        private bool _isAutologinAllowed = false;

        protected abstract UsersInternalBuildResult BuildUsers();

        public abstract UsersUser FetchUser(string identityName, UserCredentials? credentials);

        protected UsersGatewayBase(IWindowsAccounts accounts,
                                   IWinUsers winUsers,
                                   ILog log) : base(log)
        {
            _accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            _winUsers = winUsers ?? throw new ArgumentNullException(nameof(winUsers));
        }

        protected UserCredentials? Credentials
        {
            get => _credentials;
            private set => _credentials = value;
        }

        protected IWindowsAccounts Accounts => _accounts;

        private IWinUsers WinUsers => _winUsers;

        public bool IsAutologinAllowed
        {
            get => _isAutologinAllowed;
            set => _isAutologinAllowed = value;
        }

        public CollectionBuildResult Build(UserCredentials? credentials)
        {
            Log.Debug($"{nameof(UsersGatewayBase)}.{nameof(Build)}({credentials})", null);

            // Serializes builds on this instance, so the stored collection is only rewritten by
            // one build at a time, and each build reads its own credentials.
            lock (this)
            {
                // This must happen before Do, because subclass builds that call FindIdentity read
                // it.
                Credentials = credentials;
                try
                {
                    return Do();
                }
                catch (Exception ex)
                {
                    this.Log.Error(GetType().Name + ".Build failed.", ex);
                    // Callers get a failure result instead of an exception.
                    return CollectionBuildResult.Failure();
                }
            }
        }

        private CollectionBuildResult Do()
        {
            var collectionBuild = BuildCollection();
            if (!collectionBuild.IsSuccess) return collectionBuild;

            if (collectionBuild.IsChanged)
            {
                // The stored users are replaced only when the build flagged a change; an unchanged
                // build leaves the configuration untouched.
                Config.User = collectionBuild.Users.ToArray();
                Log.Trace("Users collection has changed. New version:\r\n" + Config.Stringify(), null);
            }
            return collectionBuild;
        }

        private CollectionBuildResult BuildCollection()
        {
            Log.Debug($"UsersGatewayBase.BuildCollection()", null);

            var users = new List<UsersUser>();
            UsersInternalBuildResult usersInternalBuild = BuildUsers();
            if (!usersInternalBuild.IsSuccess)
            {
                Log.Debug("UsersGatewayBase.BuildCollection<-Failure", null);
                return CollectionBuildResult.Failure();
            }

            bool isChanged = false;
            // A source that reports itself incomplete marks the whole result as limited, even when
            // no single user is limited.
            bool isLimited = !usersInternalBuild.IsComplete;
            // The enumeration is lazy, so deduplication and group defaults are applied one user at
            // a time as users are added.
            foreach (var usr in UniqueIdentityNamesWithChangeLimitationState(usersInternalBuild))
            {
                users.Add(usr.User);
                isChanged = isChanged || usr.IsChanged;
                isLimited = isLimited || usr.IsLimited;
            }

            // This catches removals. For example, if the stored collection held 5 users and the
            // build yields 4 unchanged ones, the counts differ and the collection is still marked
            // changed.
            isChanged = isChanged || Collection.Count != users.Count; //counts are different so the collection had to be changed
            Log.Debug($"BuildCollection -> #{users.Count} users. IsChanged: {isChanged}; IsLimited: {isLimited}", null);
            return CollectionBuildResult.Success(users, isChanged, isLimited);
        }

        private IEnumerable<UserBuildResult> UniqueIdentityNamesWithChangeLimitationState(UsersInternalBuildResult usersInternalBuild)
        {
            // Names are matched through IdentityNameComparer rather than plain string equality.
            HashSet<string> identityNames = new HashSet<string>(new IdentityNameComparer());
            foreach (var usr in usersInternalBuild.Users)
            {
                // Only the first entry for a name is kept; for example, entries A, B, A yield A
                // and B.
                if (identityNames.Contains(usr.User.UserName)) continue; // if the identity was already processed skip it

                identityNames.Add(usr.User.UserName);
                bool isChanged = usr.IsChanged;
                // Filling the group mutates the user object itself and raises the flag, so Do
                // writes the change back.
                SetGroupIfMissing(usr.User, ref isChanged);
                yield return new UserBuildResult(usr.User, isChanged, usr.IsLimited);
            }
        }

        private void SetGroupIfMissing(UsersUser user, ref bool isChanged)
        {
            var isSysAdmin = IsSysAdmin(user.UserName);
            var isGroupMissing = Str.E(user.Group);
            if (!isGroupMissing) return;

            // The default group depends on whether IsSysAdmin reports the user name as a system
            // administrator.
            user.Group = GetDefaultGroup(isSysAdmin);
            isChanged = true;
        }

        protected IEnumerable<UsersUser> GetLocalAdminsIfConfigured()
        {
            // Entries where Str.E is true, or where no identity is found, are skipped. Each
            // resolvable administrator is yielded as a fresh user record.
            foreach (var admin in Administrators)
            {
                if (Str.E(admin)) continue;

                var identity = FindIdentity(admin);
                if (identity == null) continue;

                yield return CreateUserSettings(identity).ConvertToUser();
            }
        }

        protected string GetIdentityName(UsersUser user)
        {
            if (!Str.E(user.UserName)) return user.UserName;

            // When there is no user name, the name is resolved by treating UserId as a SID and
            // looking it up through the Windows users service.
            return WinUsers.GetUserIdentityNameBySid(user.UserId);
        }

        /// <summary>
        /// If this is called before any Build, it passes null credentials.
        /// </summary>
        public virtual ISecurityIdentity FindIdentity(string identityName) => Accounts.FindIdentity(identityName, Credentials);
    }
}
