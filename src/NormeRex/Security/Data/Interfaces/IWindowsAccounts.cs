using NormeRex.Security.Common;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to access Windows users related data.
    /// </summary>
    public interface IWindowsAccounts
    {
        /// <summary>
        /// Returns an ISecurityIdentity instance referencing current user.
        /// </summary>
        ISecurityIdentity GetCurrentUser();

        /// <summary>
        /// Returns an ISystemSecurityIdentity instance referencing user with given name and password.
        /// Name can include domain name. When credentials are specified, lookup is performed on the
        /// given domain, otherwise on target computer first and then on current domain.
        /// </summary>
        /// <param name="credentials">Credentials to perform search on target domain</param>
        ISecurityIdentity FindIdentity(string identityName, UserCredentials? credentials = null);

        /// <summary>
        /// Returns an ISystemSecurityIdentity instance referencing user with given id and password.
        /// When credentials are specified, lookup is performed on the
        /// given domain, otherwise on target computer first and then on current domain.
        /// </summary>
        /// <param name="domainName">Domain name to search user on</param>
        /// <param name="credentials">Credentials to perform search on target domain</param>
        ISecurityIdentity FindIdentityById(string userId, string domainName, UserCredentials? credentials = null);

        /// <summary>
        /// Result may be partial when some members cannot be resolved.
        /// </summary>
        IdentitySearchResult GetUsersOfLocalGroup(string groupName, UserCredentials? credentials = null);

        /// <summary>
        /// Returns true when specified credentials are valid
        /// </summary>
        /// <param name="credentials">Credentials to validate</param>
        bool ValidateCredentials(UserCredentials credentials);

        /// <summary>
        /// Checks whether the domain can be reached before looking up users there.
        /// </summary>
        bool IsDomainAccessible(string domainName);

        /// <summary>
        /// Returns the existing account when the name is already taken; password and description
        /// apply only on creation.
        /// </summary>
        ISecurityIdentity GetOrCreateLocalUser(string name, string password, string description);

        /// <summary>
        /// Returns the existing group if present, otherwise creates it.
        /// </summary>
        ISecurityIdentity GetOrCreateLocalGroup(string groupName);

        /// <summary>
        /// Local administrators group identity, looked up independently of the display language.
        /// </summary>
        ISecurityIdentity GetAdminsGroupIdentity();

        /// <summary>
        /// Local users group identity.
        /// </summary>
        ISecurityIdentity GetUsersGroupIdentity();

        /// <summary>
        /// Both overloads add to a group identified by name.
        /// </summary>
        void AddUserToGroup(ISecurityIdentity identity, string groupName);

        void AddUserToGroup(string identityName, string groupName);

        /// <summary>
        /// Credentials are needed when the group lives on a domain.
        /// </summary>
        bool GroupContains(ISecurityIdentity group, ISecurityIdentity user, UserCredentials? credentials = null);
    }
}
