/*
 * Holds a detached, editable copy of an IUserSettings for staging. The constructor copies every
 * interface property, taking a snapshot of PasswordHistory. Staged edits use the public setters,
 * while LastPasswordChange, PasswordHistory and IsPasswordChangeRequired can only be set here and
 * keep their copied values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary.Transactions
{
    class UserSettings : IUserSettings
    {
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Password { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsLocked { get; set; }
        public string Group { get; set; }
        public UserLevel Level { get; set; }
        public DateTime LastPasswordChange { get; private set; }
        public IEnumerable<string> PasswordHistory { get; private set; }
        public string LastLoginAttempt { get; set; }
        public bool IsPasswordChangeRequired { get; private set; }

        public UserSettings(IUserSettings original)
        {
            UserName = original.UserName;
            FullName = original.FullName;
            Password = original.Password;
            IsEnabled = original.IsEnabled;
            IsLocked = original.IsLocked;
            Group = original.Group;
            Level = original.Level;
            LastPasswordChange = original.LastPasswordChange;
            // ToArray enumerates the source once, so later changes to the original sequence do not
            // show here. A null history throws ArgumentNullException.
            PasswordHistory = original.PasswordHistory.ToArray();
            LastLoginAttempt = original.LastLoginAttempt;
            IsPasswordChangeRequired = original.IsPasswordChangeRequired;
        }
    }
}
