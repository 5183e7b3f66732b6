using System;
using System.Collections.Generic;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;

namespace App.FolderSecurity
{
    /// <summary>
    /// Creates the local Windows groups and accounts named in a SecurityConfiguration and sets
    /// their membership.
    /// </summary>
    internal class IdentityConfigurator
    {
        /// <summary>
        /// Wrapper for local Windows account interactions.
        /// </summary>
        private readonly IWindowsAccounts _accounts;

        /// <summary>
        /// Logging interface.
        /// </summary>
        private readonly ILog _log;

        public IdentityConfigurator(IWindowsAccounts accounts, ILog log)
        {
            _accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Wrapper for local Windows account interactions.
        /// </summary>
        private IWindowsAccounts Accounts => _accounts;

        /// <summary>
        /// Logging interface.
        /// </summary>
        private ILog Log => _log;

        /// <summary>
        /// Get or create the local group used to associate Windows accounts to NormeRex access.
        /// </summary>
        public void ConfigureAuthenticationGroup(SecurityConfiguration securityConfiguration)
        {
            // short circuit unless the configuration is set to use local groups.
            if (securityConfiguration.Authentication.Method != AuthenticationMethod.MAD)
            {
                // Any other authentication method leaves the local group and its members
                // untouched.
                return;
            }

            // Get or create the local access group.  This is the Windows group used when authenticating with
            // the locally defined groups rather than the domain groups.
            string localAccessGroup = securityConfiguration.Authentication.Group;
            Log.Debug("Get or create group " + localAccessGroup);
            // Get-or-create lets repeated runs reuse an existing group instead of failing.
            ISecurityIdentity group = Accounts.GetOrCreateLocalGroup(localAccessGroup);

            AddAdministratorsToGroup(localAccessGroup, securityConfiguration.Administrators);
        }

        /// <summary>
        /// Adds every identity from GetAdministrators to the named group. An empty list adds
        /// nobody.
        /// </summary>
        private void AddAdministratorsToGroup(string groupName, Administrators administrators)
        {
            // Iterate administrators.
            foreach (string adminUserIdentity in administrators.GetAdministrators())
            {
                // Add the administrator to the group.
                Accounts.AddUserToGroup(adminUserIdentity, groupName);
            }
        }

        public void SetupInternalUsers(SecurityConfiguration securityConfiguration)
        {
            // Do for ALL accounts listed in the security configuration. DataAcessAccount & SecurityManagerAccount are used internally only
            Log.Debug(nameof(SetupInternalUsers));

            var internalAccounts = securityConfiguration.InternalAccounts;
            ISecurityIdentity ia = Accounts.GetOrCreateLocalGroup(internalAccounts.GroupName);

            // The iterator is lazy, so each account is created just before it is added. If the
            // second account fails, the first is already a member.
            foreach (var group in InternalAccountGroups(internalAccounts))
            {
                // The name takes "." as its qualifier, matching the local accounts created in
                // InternalAccountGroups.
                string userRef = NormeRex.Security.Data.Models.Identity.GetIdentityName(group, ".");
                // Uses the Name of the returned group identity rather than the configured
                // GroupName.
                Accounts.AddUserToGroup(userRef, ia.Name);
            }

            Log.Debug($"{nameof(SetupInternalUsers)} completed.");
        }

        IEnumerable<ISecurityIdentity> InternalAccountGroups(InternalAccounts internalAccounts)
        {
            yield return Accounts.GetOrCreateLocalUser(internalAccounts.DataAccountUsername, internalAccounts.DataAccountPassword, "NormeRex Assay Data Account");
            yield return Accounts.GetOrCreateLocalUser(internalAccounts.ManagerAccountUsername, internalAccounts.ManagerAccountPassword, "NormeRex Security Data Account");
        }

    }
}
