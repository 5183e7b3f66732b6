using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// This interface represents the security settings for a single user.
  /// </summary>
  public interface IUserSettings
  {
    /// <summary>
    /// Gets the username as used during log on.
    /// </summary>
    string UserName { get; }

    /// <summary>
    /// Gets the full name of this user.
    /// </summary>
    string FullName { get; }

    /// <summary>
    /// Gets the password accociated with this user.
    /// </summary>
    string Password { get; }

    /// <summary>
    /// Indicates if the user is enabled within the application permitting the user to log in.
    /// </summary>
    bool IsEnabled { get; }

    /// <summary>
    /// Indicates if the user is locked and thereby not permitted to log in until reset.
    /// </summary>
    bool IsLocked { get; }

    /// <summary>
    /// Gets the group of associated with this user.
    /// </summary>
    string Group { get; }

    /// <summary>
    /// Gets the level of this user.
    /// </summary>
    UserLevel Level { get; }

    /// <summary>
    /// Gets the last time that a password change occurred.
    /// </summary>
    DateTime LastPasswordChange { get; }

    /// <summary>
    /// Gets the history of the changable passwords (excludes Default passwords).
    /// </summary>
    IEnumerable<string> PasswordHistory { get; }

    /// <summary>
    /// Gets a summary of the last log in attempt.
    /// </summary>
    string LastLoginAttempt { get; }

    /// <summary>
    /// Indicates if this user is to change their password again as a password as changed.
    /// </summary>
    bool IsPasswordChangeRequired { get; }
  }
}
