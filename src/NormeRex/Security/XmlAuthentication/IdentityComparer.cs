/*
 * Compares users by delegating to UserComparer.IsSameUser; the constant hash puts every user in
 * one bucket, so hashed collections decide equality through Equals alone.
 */
using NormeRex.Security.Data.Models;
using System.Collections.Generic;

namespace NormeRex.Security.XmlAuthentication
{
    public class IdentityComparer : IEqualityComparer<UsersUser>
    {
        public bool Equals(UsersUser x, UsersUser y)
        {
            return UserComparer.IsSameUser(x, y);
        }

        public int GetHashCode(UsersUser obj)
        {
            return 0;
        }
    }
}
