using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;

namespace NormeRex.Security.Impersonation
{
    /// <summary>
    /// Builds the manager folder wrapper and decides which Windows account its operations run
    /// under.
    /// </summary>
    public class ProtectedManagerFolderProvider : IProtectedManagerFolderProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProtectedManagerFolderProvider"/> class.
        /// </summary>
        /// <param name="impersonation">The impersonation instance.</param>
        /// <param name="location">The location providing the managed paths.</param>
        /// <param name="accountProvider">The account provider.</param>
        /// <param name="windowsAccounts">The windows accounts.</param>
        /// <param name="log">Instance of ILog</param>
        public ProtectedManagerFolderProvider(
            IImpersonation impersonation,
            IConfigurationLocation location,
            IInternalSecurityAccountProvider accountProvider,
            IWindowsAccounts windowsAccounts,
            ILog log)
        {
            // Every dependency is checked here, so Get never has to guard against a missing
            // collaborator.
            this.Impersonation = impersonation ?? throw new ArgumentNullException("impersonation");
            this.Location = location ?? throw new ArgumentNullException("location");
            this.AccountProvider = accountProvider ?? throw new ArgumentNullException("accountProvider");
            this.WindowsAccounts = windowsAccounts ?? throw new ArgumentNullException("windowsAccounts");
            this.Log = log ?? throw new ArgumentNullException("log");
        }

        /// <summary>
        /// Gets the impersonation.
        /// </summary>
        /// <value>The impersonation.</value>
        private IImpersonation Impersonation { get; }


        /// <summary>
        /// Gets the location.
        /// </summary>
        /// <value>The location.</value>
        private IConfigurationLocation Location { get; }

        /// <summary>
        /// Gets the account provider.
        /// </summary>
        /// <value>The account provider.</value>
        private IInternalSecurityAccountProvider AccountProvider { get; }

        /// <summary>
        /// Gets the windows accounts.
        /// </summary>
        /// <value>The windows accounts.</value>
        private IWindowsAccounts WindowsAccounts { get; }

        /// <summary>
        /// Gets the log instance.
        /// </summary>
        /// <value>The log instance.</value>
        private ILog Log { get; }

        /// <summary>
        /// Gets a protected folder.
        /// </summary>
        /// <returns>IProtectedManagerFolder.</returns>
        public IProtectedManagerFolder Get()
        {
            // if we specify an account that does not exist, impersonation will throw an exception.
            ImpersonationAccount account = AccountProvider.GetManagerFolderAccount();
            // Swaps an unusable account for the empty one, so a missing account means running
            // without impersonation instead of throwing on every folder operation.
            account = Fix(account);

            // A new wrapper is built on each call, so a change to the configured account takes
            // effect on the next Get.
            return new ManagerFolderOperations(
                this.Impersonation, 
                this.Location.ManagerFolder,
                account,
                this.Log);
        }

        /// <summary>
        /// Fixes the specified account.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <returns>ImpersonationAccount.</returns>
        private ImpersonationAccount Fix(ImpersonationAccount account)
        {
            // The lookup always runs with no credentials, so the account is checked as the current
            // process sees it.
            UserCredentials? credentials = null;

            // The empty-name test comes first and short-circuits, so FindIdentity is never called
            // with an empty name.
            if (account.UserName.E() || 
                this.WindowsAccounts.FindIdentity(account.UserName, credentials) == null)
            {
                // Both a blank name and an account not found on this machine end up here; callers
                // cannot tell which one it was.
                return ImpersonationAccount.Empty;
            }
            
            return account;
        }
    }
}
