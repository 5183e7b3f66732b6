/*
 * Carries a user's account settings across a data-contract service boundary as a serializable
 * implementation of IUserSettings. The copy constructor snapshots any other IUserSettings into
 * this type so it can be serialized, and every property is a data member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using NormeRex.PlugIns.Interfaces.Security;

namespace Common.WebServiceTypes
{
    [DataContract]
    public class UserSettings : IUserSettings
    {
        #region Constructor

        /// <summary>
        /// Used by callers that fill in properties one by one; the string properties and the
        /// history start as null.
        /// </summary>
        public UserSettings() { }

        public UserSettings(IUserSettings original)
        {
            this.UserName = original.UserName;
            this.FullName = original.FullName;
            this.Password = original.Password;
            this.IsEnabled = original.IsEnabled;
            this.IsLocked = original.IsLocked;
            this.Group = original.Group;
            this.Level = original.Level;
            this.LastPasswordChange = original.LastPasswordChange;
            // Copying into a new array keeps this snapshot from following later changes to the
            // original's sequence and gives the serializer a concrete collection; a null history
            // stays null.
            this.PasswordHistory = (original.PasswordHistory == null) ? null : original.PasswordHistory.ToArray();
            this.LastLoginAttempt = original.LastLoginAttempt;
            this.IsPasswordChangeRequired = original.IsPasswordChangeRequired;
        }
        #endregion

        #region Properties

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember]
        public bool IsLocked { get; set; }

        [DataMember]
        public string Group { get; set; }

        [DataMember]
        public UserLevel Level { get; set; }

        [DataMember]
        public DateTime LastPasswordChange { get; set; }

        [DataMember]
        public IEnumerable<string> PasswordHistory { get; set; }

        /// <summary>
        /// The setter is private, so outside this class only the copy constructor or
        /// deserialization assigns this value.
        /// </summary>
        [DataMember]
        public string LastLoginAttempt { get; private set; }


        [DataMember]
        public bool IsPasswordChangeRequired { get; set; }

        #endregion
    }
}
