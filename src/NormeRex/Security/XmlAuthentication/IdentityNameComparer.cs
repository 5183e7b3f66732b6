/*
 * Compares identity names with UserComparer.AreIdentityNameEqual for use in collections and LINQ
 * set operations, while hashing with the string's own hash code.
 */
using NormeRex.Security.Data.Models;
using System.Collections.Generic;

namespace NormeRex.Security.XmlAuthentication
{
    public class IdentityNameComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return UserComparer.AreIdentityNameEqual(x, y);
        }

        public int GetHashCode(string obj)
        {
            return obj.GetHashCode();
        }
    }
}
