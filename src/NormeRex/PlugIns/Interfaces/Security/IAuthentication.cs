using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// This interface provides components that implement security authentication of user details through an Active Directory service.
  /// </summary>
  public interface IAuthentication : IDisposable
  {
    /// <summary>
    /// Gets the details of the logged in user.
    /// </summary>
    string LoggedInUser { get; }

    /// <summary>
    /// Indicates if the session is supported as it is driven by users in an active directory.
    /// </summary>
    bool IsSessionSupported { get; }

    /// <summary>
    /// Initialises this instance of the cmoponent.
    /// </summary>
    /// <param name="isSynchronized">Indicates if the component is running in a synchornized environment.</param>
    void Initialise(bool isSynchronized);

    /// <summary>
    /// Used to apply the settings from security within the software.
    /// </summary>
    /// <param name="securityOptions">The instance of <see cref="ISecurityOptions"/> that holds the settings to be applied.</param>
    void ApplySecurityOptions(ISecurityOptions securityOptions);

    /// <summary>
    /// Implements the login process for the current user.
    /// </summary>
    /// <param name="logInAsAnonymous">Indicates if the anonymous/guest user should be logged in.</param>
    /// <param name="currentUserIsAnonymous">Indicates if the current login details is anonymous.</param>
    /// <returns>Returns a value indicating if the login succeeded.</returns>
    bool LogIn(bool logInAsAnonymous, bool currentUserIsAnonymous);

    /// <summary>
    /// Implements the login process for the current user.
    /// </summary>
    /// <param name="userName">The name of the user to log in.</param>
    /// <param name="password">The password of the user.</param>
    /// <param name="currentUserIsAnonymous">Indicates if the current login details is anonymous.</param>
    /// <returns>Returns a value indicating if the login succeeded.</returns>
    bool LogIn(string userName, string password, bool currentUserIsAnonymous);

    /// <summary>
    /// Implements the logoff for the current user.
    /// </summary>
    void LogOut();

    /// <summary>
    /// Implements the reset of the countdown during which the log out will occur if the application is inactive.
    /// </summary>
    void ResetLogOutTimeOutTimer();

    /// <summary>
    /// Validates the current state of the object validating the log in state against the sessions.
    /// </summary>
    bool ValidateState();

    /// <summary>
    /// Raised when the user changes.
    /// </summary>
    event EventHandler<UserStateChangedEventArgs> UserStateChanged;
  }
}
