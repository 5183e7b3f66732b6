using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// This interface represents the component that manages users.
  /// </summary>
  public interface IUserManagement
  {
    /// <summary>
    /// Provides the intialiser of this instance of the component.
    /// </summary>
    /// <param name="config">The configuration string that links to the repository where the data is saved.</param>
    /// <param name="isAnonymousAllowed">Indicates if the anonymous values are valid for this instance of the component.</param>
    /// <param name="anonymousUserName">Optionally indicates the user name to be used as Anonymous.</param>
    void Initialise(string config, bool isAnonymousAllowed, string anonymousUserName = null);

    /// <summary>
    /// Provides a full reload of the most recent data from the repository.
    /// </summary>
    void ReloadData();

    /// <summary>
    /// If the user management supports password management, the password management encryption methods must be used to ensure security.
    /// </summary>
    bool PasswordManagement { get; }

    /// <summary>
    /// If the user management supports password validation, the password authentication methods will be used to authenticate any password provided.
    /// </summary>
    bool PasswordValidation { get; }

    /// <summary>
    /// Indicates if this instance of the component in managing users is supported within the OS User Management or Active Directory.
    /// </summary>
    bool OSManagedSecurity { get; }

    /// <summary>
    /// Gets the windows user name. This will only be valid if OSManagedSecurity is true.
    /// </summary>
    string UserDomainName { get; }

    /// <summary>
    /// Gets the user name that represents the Anonymous/Guest user.
    /// </summary>
    string AnonymousUserName { get; }

    /// <summary>
    /// Gets the enumerated list of the permitted consoles for this account.
    /// </summary>
    SecurityLevels ConsoleAccess { get; }

    /// <summary>
    /// Called to retrieve the list of users in those managed.
    /// </summary>
    /// <returns>Returns the list of users in this user management.</returns>
    IEnumerable<IUserSettings> GetUsers();

    /// <summary>
    /// Called to retrieve an instance of the settings related to a single user - created if not present already.
    /// </summary>
    /// <param name="userName">The name of the user from whom to retrieve the settings.</param>
    /// <param name="addToCollection">Adds the user settings to this instance if true and the user was not already present. Must be false if <see cref="PasswordValidation"/> is false.</param>
    /// <returns>Returns the instance of <see cref="IUserSettings"/> that provides the details of the user.</returns>
    IUserSettings GetOrAddUserSettings(string userName, bool addToCollection = false);

    /// <summary>
    /// Creates the specified user. To use another validation is requried
    /// </summary>
    /// <param name="settings">The instance of user settings to create</param>
    void CreateUser(IUserSettings settings);
    /// <summary>
    /// originalUserName identifies the stored user to replace. It is kept apart from
    /// updatedSettings because the updated settings may carry a different UserName when a user is
    /// renamed. IUserSettings exposes only getters, so a changed user is passed as a whole new
    /// settings instance rather than edited in place. Both names matter only when the log-on name
    /// itself changes; otherwise they are equal.
    /// </summary>
    void UpdateUser(string originalUserName, IUserSettings updatedSettings);
    /// <summary>
    /// Returns whether an editing session was started instead of signalling failure another way.
    /// Callers are expected to check the result before changing users through this instance, since
    /// a false result means no session is open.
    /// </summary>
    bool TryStartEditingSession();
    /// <summary>
    /// Ends the session begun by TryStartEditingSession. Pair each successful start with one call,
    /// for example in a finally block, so that a failed create or update does not leave the session
    /// open.
    /// </summary>
    void CloseSession();

    /// <summary>
    /// Update the user password from the old password to the new password.
    /// </summary>
    /// <param name="userName">The name of the user that will update their password.</param>
    /// <param name="oldPassword">The current password for the user.</param>
    /// <param name="newPassword">The new password for the user.</param>
    void SetUserPassword(string userName, string oldPassword, string newPassword);

    /// <summary>
    /// Disables or Enables a user as per the state required.
    /// </summary>
    /// <param name="userName">The name of the user to be effected.</param>
    /// <param name="state">True if the user is to be enabled, false if the user is to be disabled.</param>
    void SetUserEnabledState(string userName, bool state);

    /// <summary>
    /// Locks or unlocks a user as per hte state required.
    /// </summary>
    /// <param name="userName">The name of the user to be effected.</param>
    /// <param name="state">True if the user is to rbe locked, false if the user is to be unlocker.</param>
    void SetUserLockedState(string userName, bool state);

    /// <summary>
    /// Sets the last log in summary for the user on the instance within this instance of user management.
    /// </summary>
    /// <param name="userName">The user name of the user to be updated.</param>
    /// <param name="message">The message to be set as the last log in summary for the user.</param>
    void SetUserLoginSummary(string userName, string message);

    /// <summary>
    /// Event raised when a log in failure occurs for an existing user.
    /// </summary>
    event EventHandler<UserLogInFailedEventArgs> UserLogInFailed;

    /// <summary>
    /// Event raised when a log in is detected where the user password has expired.
    /// </summary>
    event EventHandler<UserPasswordChangeRequiredEventArgs> UserPasswordChangeRequired;
  }
}
