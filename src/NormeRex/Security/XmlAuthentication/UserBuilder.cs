/*
 * Maps between stored user records (UsersUser) and settings objects in both directions, and builds
 * a security identity from a user. Conversions copy only profile and state fields. Passwords are
 * blanked or left out, and password history is emptied or left unset, so settings handed out carry
 * no password data.
 */
using System;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    public static class UserBuilder
    {
        /// <summary>
        /// The password change time is stamped with the current UTC time at conversion rather than
        /// taken from the settings, and the password is blank.
        /// </summary>
        public static UsersUser ConvertToUser(this IUserSettings settings) => new UsersUser
        {
            UserName = settings.UserName,
            UserId = settings.UserId,
            FullName = settings.FullName,
            CustomFullName = settings.CustomFullName,
            Password = "",
            Enabled = settings.IsEnabled,
            Group = settings.Group,
            Level = settings.Level,
            LastPasswordChange = DateTime.UtcNow,
            PasswordHistory = Array.Empty<UsersUserRecord>()
        };

        /// <summary>
        /// Builds a new account that starts enabled and unlocked, with an empty full name, password
        /// and password history. CustomFullName stays at its default.
        /// </summary>
        public static UserSettings CreateSettings(string identityName, string userId, string group, UserLevel level) => new UserSettings
        {
            UserName = identityName,
            UserId = userId,
            FullName = "",
            IsEnabled = true,
            IsLocked = false,
            Group = group,
            Level = level,
            Password = "",
            PasswordHistory = Array.Empty<string>()
        };

        /// <summary>
        /// Overwrites profile and state fields in place. UserId, password fields and timestamps are
        /// kept, so the record keeps its identity across the update.
        /// </summary>
        public static void ApplySettings(this UsersUser user, IUserSettings settings)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            user.UserName = settings.UserName;
            user.FullName = settings.FullName;
            user.CustomFullName = settings.CustomFullName;
            user.Enabled = settings.IsEnabled;
            user.Locked = settings.IsLocked;
            user.Group = settings.Group;
            user.Level = settings.Level;
        }

        public static ISecurityIdentity CreateUserProperties(this UsersUser user)
        {
            // Null input gives null here instead of throwing, unlike ApplySettings.
            if (user == null) return null;
            Identity.ParseIdentityName(user.UserName, out var domain, out var simple);
            string displayName = user.FullName;
            // The locked value passed on comes from Enabled, so a disabled user yields true.
            bool isLocked = !user.Enabled;
            return UserProperties.Complete(user.UserId, domain, simple, displayName, isLocked);
        }

        /// <summary>
        /// Password and password history are not set, so the copy handed out leaves them at their
        /// defaults.
        /// </summary>
        public static UserSettings CreatePublicSettings(this UsersUser original) => new UserSettings
        {
            UserName = original.UserName,
            UserId = original.UserId,
            FullName = original.FullName,
            CustomFullName = original.CustomFullName,
            IsEnabled = original.Enabled,
            IsLocked = original.Locked,
            Group = original.Group,
            Level = original.Level,
            LastPasswordChange = original.LastPasswordChange,
            LastLoginAttempt = original.LastLoginAttempt
        };
    }
}
