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

        /// <summary> The first user of the given name (case ignored, as above), or null. </summary>
        public static UsersUser FindUserByName(this Users users, string userName)
        {
            return users.User?.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The user of the given name; when there is none, an enabled, unlocked user with that name and ID and no
        /// password is added to the users file and returned.
        /// </summary>
        public static UsersUser GetOrCreateUser(this Users users, string userName, string userId)
        {
            var user = users.FindUserByName(userName);
            if (user != null)
                return user;

            user = new UsersUser { UserName = userName, UserId = userId, FullName = string.Empty, Password = string.Empty, Enabled = true, Locked = false };
            users.User = (users.User ?? Array.Empty<UsersUser>()).Concat(new[] { user }).ToArray();
            return user;
        }
    }
}
