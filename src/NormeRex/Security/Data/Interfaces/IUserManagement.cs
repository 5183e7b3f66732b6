using System;
using System.Collections.Generic;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides user management functionality.
    /// </summary>
    public interface IUserManagement
    {
        /// <summary>
        /// True when passwords must meet the validation rules.
        /// </summary>
        bool PasswordValidation { get;}

        /// <summary>
        /// True when users must enter credentials rather than being taken from Windows.
        /// </summary>
        bool ExplicitAuthentication { get;}

        /// <summary>
        /// False when this mode does not allow adding accounts.
        /// </summary>
        bool CanCreateUsers { get; }

        /// <summary>
        /// Domain used for user lookups.
        /// </summary>
        string UserDomainName { get; }

        /// <summary>
        /// Name shown for anonymous sessions.
        /// </summary>
        string AnonymousUserName { get; }

        /// <summary>
        /// Flags value; SecurityWindowsAdministrator means both access levels.
        /// </summary>
        SecurityLevels ConsoleAccess { get; }

        /// <summary>
        /// Initializes object
        /// </summary>
        void Init(UserManagementSettings settings);

        /// <summary>
        /// Calls for users data reload and, when specified, performs user check for
        /// being authenticated. If user was not authenticated and DefaulCredentialsContainer
        /// is set, AutoLogIn method is called.
        /// </summary>
        /// <param name="authenticate">
        /// When true data is reloaded and current user authentication is checked
        /// </param>
        void ReloadData(bool authenticate = false, Action<DataLoadSummary> onReloaded = null);

        /// <summary>
        /// Calls for users configuration read
        /// </summary>
        void ReadConfig();

        /// <summary>
        /// Returns list of users as IUserSettings objects
        /// </summary>
        IEnumerable<IUserSettings> GetUsers();

        /// <summary>
        /// Returns IUserSettings instance referencing user settings with given user id,
        /// or null if not found.
        /// </summary>
        IUserSettings GetUserSettings(string userId);

        /// <summary>
        /// Returns ISecurityIdentity instance referencing system user with given identity name,
        /// or null if not found.
        /// </summary>
        /// <param name="identityName">User name to find security identity for</param>
        ISecurityIdentity FindSystemIdentity(string identityName);

        /// <summary>
        /// Performs settings validation and populates critical missing properties if required
        /// </summary>
        /// <returns>Validation message or empty string is settings are valid</returns>
        string ValidateUser(IUserSettings user);

        /// <summary>
        /// Run ValidateUser first; it may fill in missing required properties.
        /// </summary>
        void AddUser(IUserSettings settings);

        /// <summary>
        /// The old name identifies the user being renamed; settings carry the new name.
        /// </summary>
        void RenameUser(string oldName, IUserSettings settings);

        /// <summary>
        /// Users are matched by id, not by name.
        /// </summary>
        void UpdateUser(string userId, IUserSettings updatedSettings);

        /// <summary>
        /// The old password must match before the new one is applied; history and minimum length
        /// rules apply.
        /// </summary>
        void SetUserPassword(string userId, string oldPassword, string newPassword);

        /// <summary>
        /// Disabling prevents login without deleting the account.
        /// </summary>
        void SetUserEnabledState(string userId, bool state);

        /// <summary>
        /// Locking blocks login until the account is unlocked.
        /// </summary>
        void SetUserLockedState(string userId, bool state);

        /// <summary>
        /// Stores the message shown as the user's last login attempt.
        /// </summary>
        void SetUserLoginSummary(string userId, string message);
    }
}
