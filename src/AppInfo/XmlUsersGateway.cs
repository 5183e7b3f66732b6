/*
 * Offers the users already held in the stored collection to the base gateway's build, marking each
 * as unchanged and not limited. Fetches are answered by name alone.
 */
using System.Linq;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.XmlAuthentication;

namespace AppInfo
{
    internal class XmlUsersGateway : UsersGatewayBase
    {
        public XmlUsersGateway(IWindowsAccounts accounts,
                               IWinUsers winUsers,
                               ILog log) : base(accounts, winUsers, log)
        {
        }

        protected override UsersInternalBuildResult BuildUsers()
        {
            // Wraps the stored user objects themselves, so group defaults that the base build
            // fills in land on those same instances.
            var results = Collection.Select(user => new UserBuildResult(user, false, false)).ToArray();
            return new UsersInternalBuildResult(results, true, true);
        }

        /// <summary>
        /// The credentials are ignored; only the identity name is used for the lookup.
        /// </summary>
        public override UsersUser FetchUser(string identityName, UserCredentials? credentials) => GetUserByName(identityName);
    }
}
