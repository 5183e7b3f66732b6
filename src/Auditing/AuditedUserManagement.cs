/*
 * Wraps a user-management service. Queries and most calls pass straight through, while creating
 * and updating users, changing passwords and changing the enabled or locked state are delegated
 * first and then recorded with a readable message. Renaming and login summaries are forwarded
 * without an entry. For an update, the user's settings are read before the change so the message
 * lists only the properties that differ. The group value is shown as a group name when the
 * authorisation service can resolve it.
 */
namespace Auditing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.SecurityManagement;

    internal class AuditedUserManagement : AuditingServiceBase, IUserManagement
    {
        private const string Naming = "User";
        private readonly IUserManagement core;
        /// <summary>
        /// Not checked for null; when it is null, group values are written to the audit text
        /// unchanged.
        /// </summary>
        private readonly IAuthorisation authorisationManagement;

        public AuditedUserManagement(
            IUserManagement core, 
            IAuthorisation authorisationManagement, 
            IAuditTrail auditTrail, 
            CurrentUser user)
            : base(auditTrail, user)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            this.core = core;
            this.authorisationManagement = authorisationManagement;
        }

        public bool PasswordValidation => core.PasswordValidation;

        public bool ExplicitAuthentication => core.ExplicitAuthentication;

        public bool CanCreateUsers => core.CanCreateUsers;

        public string UserDomainName => core.UserDomainName;

        public string AnonymousUserName => core.AnonymousUserName;

        public NormeRex.Security.Data.Models.SecurityLevels ConsoleAccess => core.ConsoleAccess;

        public ISecurityIdentity FindSystemIdentity(string identityName)
        {
            return core.FindSystemIdentity(identityName);
        }

        public void Init(UserManagementSettings settings)
        {
            core.Init(settings);
        }

        public void ReloadData(bool authenticate, Action<DataLoadSummary> onReloaded)
        {
            core.ReloadData(authenticate, onReloaded);
        }

        public void ReadConfig()
        {
            core.ReadConfig();
        }

        public IEnumerable<IUserSettings> GetUsers()
        {
            return core.GetUsers();
        }

        public IUserSettings GetUserSettings(string userId)
        {
            return core.GetUserSettings(userId);
        }

        public void AddUser(IUserSettings settings)
        {
            // If creation throws, nothing is recorded. With no reference settings, the message
            // lists all seven properties.
            core.AddUser(settings);
            var action = "Create User";
            var message = new[]
            {
                "New user ", settings.UserName, " was created.", Environment.NewLine, "Settings:", Environment.NewLine, 
                ActionOptionsToString(settings)
            };
            RecordAudit(action, string.Concat(message));
        }

        public string ValidateUser(IUserSettings user)
        {
            return core.ValidateUser(user);
        }

        public void RenameUser(string oldName, IUserSettings settings)
        {
            core.RenameUser(oldName, settings);
        }

        public void UpdateUser(string userId, IUserSettings updatedSettings)
        {
            // Read before the update, because afterwards the stored settings would match
            // updatedSettings and the change list would be empty. The header uses this old user
            // name even when the update renames the user.
            IUserSettings oldSettings = core.GetUserSettings(userId);
            core.UpdateUser(userId, updatedSettings);
            var action = "Update User";
            var message = new[]
            {
                "User ", oldSettings.UserName, " was updated.", Environment.NewLine, "Changes:", Environment.NewLine, 
                ActionOptionsToString(updatedSettings, oldSettings)
            };
            RecordAudit(action, string.Concat(message));
        }

        public void SetUserPassword(string userId, string oldPassword, string newPassword)
        {
            core.SetUserPassword(userId, oldPassword, newPassword);
            // The user is looked up after the change only to get the name; no password value goes
            // into the message.
            IUserSettings settings = core.GetUserSettings(userId);
            RecordAudit("Set Password for User", string.Concat("User ", settings.UserName, " password was changed."));
        }

        public void SetUserEnabledState(string userId, bool state)
        {
            core.SetUserEnabledState(userId, state);
            IUserSettings settings = core.GetUserSettings(userId);
            // The bool is formatted by interpolation, so the message reads "True" or "False".
            RecordAudit("Set Is Enabled for User", $"User {settings.UserName} is enabled status was changed to {state}.");
        }

        public void SetUserLockedState(string userId, bool state)
        {
            core.SetUserLockedState(userId, state);
            IUserSettings settings = core.GetUserSettings(userId);
            RecordAudit("Set Is Locked for User", $"User {settings.UserName} is locked status was changed to {state}.");
        }

        public void SetUserLoginSummary(string userId, string message)
        {
            core.SetUserLoginSummary(userId, message);
        }

        /// <summary>
        /// With no reference, every listed property is written one per line. With a reference, only
        /// the properties whose value differs are written, showing the new value only. For example,
        /// old Level 2 and new Level 3 with all else equal gives just "Level: 3".
        /// </summary>
        private string ActionOptionsToString(IUserSettings options, IUserSettings reference = null)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Properties are looked up on IUserSettings, so every implementation of the settings
            // can be read.
            Type type = typeof(IUserSettings);
            // The fixed array sets both which properties appear in the text and their order.
            foreach (PropertyInfo propertyInfo in new[]
                     {
                         type.GetProperty("UserName"), type.GetProperty("FullName"), type.GetProperty("CustomFullName"),
                         type.GetProperty("Group"), type.GetProperty("Level"), type.GetProperty("IsEnabled"),
                         type.GetProperty("IsLocked"),
                     })
            {
                object newValue = propertyInfo.GetValue(options);
                if (reference != null)
                {
                    object oldValue = propertyInfo.GetValue(reference);
                    // Two nulls count as equal. Otherwise object.Equals on the old value decides,
                    // so boxed numbers and strings compare by value. An old null against a new
                    // value falls to false and is reported.
                    if ((newValue == null && oldValue == null) || (oldValue?.Equals(newValue) ?? false))
                    {
                        continue;
                    }
                }

                if (propertyInfo.Name == nameof(IUserSettings.Group))
                {
                    // Resolves the group identifier to its display name. It falls back to the raw
                    // value when the service is null, the lookup returns null or the name is null.
                    newValue = authorisationManagement?.GetAuthorisationGroupDetails(newValue?.ToString())?.Name ?? newValue;
                }
                
                // A null value prints as an empty string after the colon.
                stringBuilder.AppendLine($"{propertyInfo.Name}: {newValue}");
            }

            return stringBuilder.ToString();
        }
    }
}
