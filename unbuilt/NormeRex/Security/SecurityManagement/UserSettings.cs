/*
 * Holds one user's account data as a read-only snapshot: every field is set once in a constructor
 * and exposed only through getters. The second constructor copies any IUserSettings by passing
 * each of its properties to the main constructor. The copy therefore goes through the same
 * password-history handling as a directly built instance.
 */
using NormeRex.PlugIns.Interfaces.Security;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Security.SecurityManagement
{
    public class UserSettings : IUserSettings
    {
        private readonly string _userName; 
        private readonly string _fullName; 
        private readonly string _password; 
        private readonly bool _isEnabled; 
        private readonly bool _isLocked; 
        private readonly string _group; 
        private readonly UserLevel _level; 
        private readonly DateTime _lastPasswordChange; 
        private readonly IEnumerable<string> _passwordHistory;
        private readonly string _lastLoginAttempt;
        private readonly bool _isPasswordChangeRequired;

        /// <summary>
        /// When the last two arguments are omitted, lastLoginAttempt is null and
        /// isPasswordChangeRequired is false.
        /// </summary>
        public UserSettings(string userName, string fullName, string password, DateTime lastPasswordChange,
            IEnumerable<string> passwordHistory, bool isEnabled, bool isLocked, UserLevel level, string userGroup, 
            string lastLoginAttempt = null, bool isPasswordChangeRequired = false)
        {
            // The values are stored as given without validation, so UserName, Password and the
            // other strings can be null or empty.
            _userName = userName;
            _fullName = fullName;
            _password = password;
            _lastPasswordChange = lastPasswordChange;
            // The history is copied into a new list, and the source is enumerated once here. Later
            // changes to the caller's collection do not show through. A null history becomes an
            // empty list, so PasswordHistory never returns null.
            _passwordHistory = new List<string>(passwordHistory ?? Enumerable.Empty<string>());
            _isEnabled = isEnabled;
            _isLocked = isLocked;
            _level = level;
            _group = userGroup;
            _lastLoginAttempt = lastLoginAttempt;
            _isPasswordChangeRequired = isPasswordChangeRequired;
        }

        // this constructor is used for cloning
        public UserSettings(IUserSettings original) :
            this(original.UserName, original.FullName, original.Password, original.LastPasswordChange,
                original.PasswordHistory, original.IsEnabled, original.IsLocked, original.Level, original.Group,
                original.LastLoginAttempt, original.IsPasswordChangeRequired)
        {
        }

        public string UserName
        {
            get { return _userName; }
        }

        public string FullName
        {
            get { return _fullName; }
        }

        public string Password
        {
            get { return _password; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
        }

        public string Group
        {
            get { return _group; }
        }

        public UserLevel Level
        {
            get { return _level; }
        }

        public DateTime LastPasswordChange
        {
            get { return _lastPasswordChange; }
        }

        /// <summary>
        /// This returns the list built in the constructor, not a fresh copy on each read.
        /// </summary>
        public IEnumerable<string> PasswordHistory
        {
            get { return _passwordHistory; }
        }

        public string LastLoginAttempt
        {
            get { return _lastLoginAttempt; }
        }

        public bool IsPasswordChangeRequired
        {
            get { return _isPasswordChangeRequired; }
        }
    }
}
