/*
 * Mutable user account record implementing IUserSettings. It has an empty constructor for building
 * a record from scratch and a copy constructor that fills each of its properties from another
 * IUserSettings.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Data.Models
{
    public class UserSettings : IUserSettings
    {
        /// <summary>
        /// All properties keep their defaults, so PasswordHistory stays null and LastPasswordChange
        /// is DateTime.MinValue until they are set.
        /// </summary>
        public UserSettings()
        {
        }

        public UserSettings(IUserSettings original)
        {
            UserName = original.UserName;
            UserId = original.UserId;
            FullName = original.FullName;
            CustomFullName = original.CustomFullName;
            Password = original.Password;
            IsEnabled = original.IsEnabled;
            IsLocked = original.IsLocked;
            Group = original.Group;
            Level = original.Level;
            LastPasswordChange = original.LastPasswordChange;
            // The history is copied into a new list, so later edits to either instance's history
            // leave the other alone, and a null history becomes an empty list. The other
            // properties are assigned directly.
            PasswordHistory = new List<string>(original.PasswordHistory ?? Enumerable.Empty<string>());
            LastLoginAttempt = original.LastLoginAttempt;
            IsPasswordChangeRequired = original.IsPasswordChangeRequired;
        }

        public string UserName { get; set; }
        public string UserId { get; set; }
        public string FullName { get; set; }
        public string CustomFullName { get; set; }
        public string Password { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsLocked { get; set; }

        public string Group { get; set; }

        public UserLevel Level { get; set; }

        public System.DateTime LastPasswordChange { get; set; }

        public IEnumerable<string> PasswordHistory { get; set; }

        public string LastLoginAttempt { get; set; }
        public bool IsPasswordChangeRequired { get; set; }

        /// <summary> For .NET 4.7, which has no records or init. </summary>
        public void UpdateUserId(string userId)
        {
            // Has the same effect as the public UserId setter.
            UserId = userId;
        }
    }
}
