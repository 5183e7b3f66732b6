namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// This interface provides components that handle the default security credentials used by the system.
  /// </summary>
  public interface IDefaultCredentialsContainer
  {
    string DefaultUserName { get; }
    string DefaultPassword { get; }
    /// <summary>
    /// Supplies the default user name and password that AutoLogIn attempts, so it is expected to be
    /// called before AutoLogIn.
    /// </summary>
    void Initialise(string defaultUserName, string defaultPassword);

    /// <summary>
    /// Trigers an attempt to log in using default user name and password.
    /// </summary>
    /// <returns>Returns true if the default user and password authenticate, otherwise returns false.</returns>
    bool AutoLogIn();
  }
}
