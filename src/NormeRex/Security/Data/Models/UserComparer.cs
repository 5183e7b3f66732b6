using System;

namespace NormeRex.Security.Data.Models
{
    /// <summary> Compares users by identity name: user names ignoring case, local domains as one. </summary>
    public static class UserComparer
    {
        public static bool AreIdentityNameEqual(string first, string second)
        {
            if (first == null || second == null) return first == second;
            Identity.ParseIdentityName(first, out var firstUser, out var firstDomain);
            Identity.ParseIdentityName(second, out var secondUser, out var secondDomain);
            return string.Equals(firstUser, secondUser, StringComparison.OrdinalIgnoreCase)
                && WinContext.AreDomainsEqual(firstDomain, secondDomain);
        }

        /// <summary> The same user id where both have one, else the same identity name. </summary>
        public static bool IsSameUser(UsersUser first, UsersUser second)
        {
            if (first == null || second == null) return first == second;
            if (!string.IsNullOrEmpty(first.UserId) && !string.IsNullOrEmpty(second.UserId))
                return string.Equals(first.UserId, second.UserId, StringComparison.OrdinalIgnoreCase);
            return AreIdentityNameEqual(first.UserName, second.UserName);
        }

        /// <summary> The same account id where both have one, else the same identity name. </summary>
        public static bool IsSameUser(Interfaces.ISecurityIdentity first, Interfaces.ISecurityIdentity second)
        {
            if (first == null || second == null) return first == second;
            if (!string.IsNullOrEmpty(first.Id) && !string.IsNullOrEmpty(second.Id))
                return string.Equals(first.Id, second.Id, StringComparison.OrdinalIgnoreCase);
            return AreIdentityNameEqual(Identity.GetIdentityName(first.Name, first.Domain), Identity.GetIdentityName(second.Name, second.Domain));
        }
    }
}
