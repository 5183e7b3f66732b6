// WindowsGroupAuthentication.cs
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.PlugIns.DI;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.XmlAuthentication;

namespace Support
{
    class WindowsUsersGateway : UsersGatewayBase
    {
        public WindowsUsersGateway(IWindowsAccounts accounts,
            IWinUsers users,
            ILog log): base(accounts, users, log)
        {
        }

        /// <summary>
        /// Re-parsed from the configured comma-separated group list on every access, so a changed
        /// configuration takes effect on the next call.
        /// </summary>
        IEnumerable<string> Groups => CsvFormatter.ReadCsvToStrings(Config?.WindowsGroup);

        protected override UsersInternalBuildResult BuildUsers()
        {
            var result = BuildRawIdentities();
            var results = BuildUserResults(result).ToArray();
            // True when no built user lacks extended properties; when no identity passed the
            // filter, the search's own completeness flag is used instead.
            var limited = results.Any() ? results.All(r => !r.IsLimited) : result.IsComplete;

            return new UsersInternalBuildResult(results, limited, result.IsSuccess);
        }

        IEnumerable<UserBuildResult> BuildUserResults(IdentitySearchResult searchResult)
        {
            // The comparer lets a freshly converted user find its already stored counterpart, so
            // known users are updated in place rather than re-added.
            var hash = new HashSet<UsersUser>(RawCollection, new IdentityComparer());
            foreach (var identity in searchResult.Where(IsCurrentContextOrNoDomain))
            {
                var settings = CreateUserSettings(identity);
                var newUser = settings.ConvertToUser();
                var updated = false;

                if (hash.TryGetValue(newUser, out var user))
                {
                    updated = user.UpdateProperties(identity, UserDomainName);
                    newUser = user;
                }
                // A user is flagged limited when its identity came back without extended
                // properties.
                yield return new UserBuildResult(newUser, updated, isLimited: ! identity.HasExtendedProps); 
            }
        }

        /// <summary>
        /// The autologin identity, when allowed, is appended after the members of every configured
        /// group.
        /// </summary>
        IdentitySearchResult BuildRawIdentities()
            => ConfiguredIdentities().Append(GetVirtualIdentities());

        IdentitySearchResult ConfiguredIdentities()
            => Groups.Select(grp => Accounts.GetUsersOfLocalGroup(grp, Credentials))
                .Aggregate((a, b) => a.Append(b));

        IEnumerable<ISecurityIdentity> GetVirtualIdentities() 
        {
            if (IsAutologinAllowed)
                yield return AutologinIdentity();
        }

        public override UsersUser FetchUser(string identityName, UserCredentials? credentials)
        {
            if (IsAutologinName(identityName))
                return IsAutologinAllowed ? AutologinUser() : null;

            var user = GetUserByName(identityName);
            var identity = Accounts.FindIdentity(identityName, credentials);
            // Identities outside all configured groups are rejected before any user record is
            // created or updated.
            if (identity == null || !IsLocalPriviledges(identity, credentials)) return null;
            // Falls back to the identity's id, so an existing user stored under another name but
            // the same id is reused rather than duplicated.
            if (user == null) user = GetUserById(identity.Id);

            if (user != null)
            {
                _ = user.UpdateProperties(identity, UserDomainName);
            }
            else
            {
                var settings = CreateUserSettings(identity);
                user = AddUser(settings);
            }

            return user;
        }

        public override ISecurityIdentity FindIdentity(string identityName)
        {
            if (!IsAutologinName(identityName)) return base.FindIdentity(identityName);

            // When autologin is disallowed, the reserved name resolves to nothing instead of
            // falling through to a real account lookup.
            return IsAutologinAllowed ? AutologinIdentity() : Static.Null<ISecurityIdentity>();
        }

        bool IsAutologinName(string name) => Str.Cmpi(name, "MAD Autologin");

        /// <summary>
        /// Reuses the stored autologin user if present, otherwise creates it once from the virtual
        /// identity.
        /// </summary>
        UsersUser AutologinUser()
            => GetUserByName("MAD Autologin") ??
               AddUser(CreateUserSettings(AutologinIdentity()));

        static UserProperties AutologinIdentity()
            => UserProperties.Virtual("fa364d55-a888-47b2-a75b-35f77576ab6d", "MAD Autologin", "MAD Autologin");

        /// <summary>
        /// Stops at the first configured group that contains the identity.
        /// </summary>
        bool IsLocalPriviledges(ISecurityIdentity identity, UserCredentials? credentials) => Groups.Select(grp => Accounts.GetOrCreateLocalGroup(grp)).Any(group => Accounts.GroupContains(group, identity, credentials));

        private bool IsCurrentContextOrNoDomain(ISecurityIdentity identity)
        {
            // This id equals the one given by AutologinIdentity, so the virtual user passes
            // regardless of domain.
            if (Str.Cmp(identity.Id, "fa364d55-a888-47b2-a75b-35f77576ab6d")) return true; // Virtual user
            var isCurrentDomain = WinContext.IsContextLocal(identity.Domain);
            var name = Identity.GetIdentityName(identity, UserDomainName);

            // With && binding tighter than ||: a current-domain identity under local user
            // management passes; if only one of those holds, it must be a sysadmin; if neither,
            // its domain must match UserDomainName case-insensitively.
            return isCurrentDomain && IsLocalUserManagement ||
                (isCurrentDomain || IsLocalUserManagement
                    ? IsSysAdmin(name)
                    : Str.Cmpi(UserDomainName, identity.Domain));
        }
    }
}
