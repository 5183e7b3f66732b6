using System;
using System.Linq;

namespace NormeRex.Security.Data.Models
{
    /// <summary> Edits of the users file. </summary>
    public static class UsersExtensions
    {
        /// <summary>
        /// Drops every user of the given name (Windows account names, so the case is ignored); a users file
        /// with no user list is left as it is.
        /// </summary>
        public static void RemoveUser(this Users users, string userName)
        {
            if (users.User == null)
                return;

            users.User = users.User.Where(u => !string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }
}
