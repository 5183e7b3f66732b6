using System;
using System.Collections.Generic;

using NormeRex.PlugIns.Interfaces.Security;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Mutable counterpart of IUserSettings, used to edit an account before it is stored. Every
    /// property except LastPasswordChange can be set after construction.
    /// </summary>
    public class EditableUserSettings : IUserSettings
    {
        /// <summary>
        /// Creates an editable settings structure
        /// </summary>
        public EditableUserSettings()
        {
        }

        /// <summary>
        /// Creates an editable settings structure from an existing set of user settings
        /// </summary>
        /// <param name="original">Original settings</param>
        public EditableUserSettings(IUserSettings original)
        {
            // Copies each field from the original, so original must not be null. Strings are
            // shared references, which is harmless because strings are immutable.
            UserName = original.UserName;
            FullName = original.FullName;
            Password = original.Password;
            IsEnabled = original.IsEnabled;
            IsLocked = original.IsLocked;
            Group = original.Group;
            Level = original.Level;
            // Assigned to the backing field because LastPasswordChange has no setter. That field
            // is readonly, so this constructor is the only place it can be set. An instance made
            // with the parameterless constructor keeps DateTime.MinValue.
            _lastPasswordChange = original.LastPasswordChange;
            // A new list is built so edits to this history do not alter the original's collection.
            // This throws if the original's history is null.
            PasswordHistory = new List<string>(original.PasswordHistory);
            LastLoginAttempt = original.LastLoginAttempt;
            IsPasswordChangeRequired = original.IsPasswordChangeRequired;
        }

        private string _userName;
        /// <summary>
        /// Gets the user name of this user
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        private string _fullName;
        /// <summary>
        /// Gets the name of this user
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        private string _password;
        /// <summary>
        /// Gets the hashed password for this user
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private bool _enabled;
        /// <summary>
        /// Gets whether this account is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        private bool _isLocked;
        /// <summary>
        /// Gets whether this account is locked
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }

        private string _group;
        /// <summary>
        /// Gets the group to which this user belongs
        /// </summary>
        public string Group
        {
            get { return _group; }
            set { _group = value; }
        }

        private UserLevel _level;
        /// <summary>
        /// Gets the level of this user
        /// </summary>
        public UserLevel Level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>
        /// Readonly with no setter, so editing an account cannot change the password change time.
        /// </summary>
        private readonly DateTime _lastPasswordChange;
        /// <summary>
        /// Gets the last time this user changed their password
        /// </summary>
        public DateTime LastPasswordChange
        {
            get { return _lastPasswordChange; }
        }

        /// <summary>
        /// Holds hashed passwords, the same form as Password. A setter may replace it with any
        /// sequence, including one shared with the caller.
        /// </summary>
        private IEnumerable<string> _passwordHistory;
        /// <summary>
        /// Gets the set of hashed passwords this user has had
        /// </summary>
        public IEnumerable<string> PasswordHistory
        {
            get { return _passwordHistory; }
            set { _passwordHistory = value; }
        }

        /// <summary>
        /// Kept as a string rather than a DateTime, copied as given.
        /// </summary>
        private string _lastLoginAttempt;
        /// <summary>
        /// Gets the last time anyone tried to login to this account
        /// </summary>
        public string LastLoginAttempt
        {
            get { return _lastLoginAttempt; }
            set { _lastLoginAttempt = value; }
        }

        private bool _passwordChangeRequired;
        /// <summary>
        /// Gets whether this user is required to change their password on the next login
        /// </summary>
        public bool IsPasswordChangeRequired
        {
            get { return _passwordChangeRequired; }
            set { _passwordChangeRequired = value; }
        }
    }
}
