/*
 * Holds one user's account details as an IUserSettings value whose properties are set only in the
 * constructors, since every setter is private. The copy constructor passes each property of
 * another IUserSettings through the full constructor, so both paths share its defaults and its
 * copying of the password history.
 */
using System;
using System.Collections.Generic;

using NormeRex.PlugIns.Interfaces.Security;

namespace SecurityManagementLibrary
{
    /// <summary>
    /// Hold all details for individual users
    /// </summary>
    public class UserSettings : IUserSettings
    {
        /// <summary>
        /// Full constructor
        /// </summary>
        public UserSettings(string userName, string fullName, string password, DateTime lastPasswordChange, IEnumerable<string> passwordHistory, bool isEnabled, bool isLocked,
            UserLevel level = UserLevel.User, string userGroup = "", string lastLoginAttempt = null, bool isPasswordChangeRequired = false)
        {
            UserName = userName;
            FullName = fullName;
            Password = password;
            LastPasswordChange = lastPasswordChange;
            // Copies the history into a new list, so later changes to the caller's sequence do not
            // show here; a null history becomes an empty list rather than null.
            PasswordHistory = new List<string>(passwordHistory ?? new string[] { });
            IsEnabled = isEnabled;
            IsLocked = isLocked;

            // These four come from optional parameters; when omitted they are UserLevel.User, an
            // empty group, null and false.
            Level = level;
            Group = userGroup;
            LastLoginAttempt = lastLoginAttempt;
            IsPasswordChangeRequired = isPasswordChangeRequired;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public UserSettings(IUserSettings original) : this(original.UserName, original.FullName, original.Password, original.LastPasswordChange, original.PasswordHistory, original.IsEnabled, original.IsLocked,
            original.Level, original.Group, original.LastLoginAttempt, original.IsPasswordChangeRequired)
        {

        }

        public string UserName { get; private set; }

        public string FullName { get; private set; }

        public string Password { get; private set; }

        public bool IsEnabled { get; private set; }

        public bool IsLocked { get; private set; }

        public string Group { get; private set; }

        public UserLevel Level { get; private set; }

        public DateTime LastPasswordChange { get; private set; }

        public IEnumerable<string> PasswordHistory { get; private set; }

        public string LastLoginAttempt { get; private set; }

        public bool IsPasswordChangeRequired { get; private set; }
    }
}
