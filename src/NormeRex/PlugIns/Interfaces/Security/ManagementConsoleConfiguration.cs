using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// This class represents the underlying configuration for all console forms.
  /// </summary>
  public class ManagementConsoleConfiguration
  {
    /// <summary>
    /// The user store the consoles read and change. Like every property here, it is set once by the
    /// constructor.
    /// </summary>
    public IUserManagement UserManagement { get; private set; }

    /// <summary>
    /// Provides the instance of <see cref="ISecurityOptionsManagement"/> that is to be managed.
    /// </summary>
    public ISecurityOptionsManagement SecurityOptionsManagement { get; private set; }

    /// <summary>
    /// Provides the reset time yout acation to be triggered when activity in the console occurs.
    /// </summary>
    public Action ResetTimeOutAction { get; private set; }

    /// <summary>
    /// Provides the current user name to be confirmed against the security options.
    /// </summary>
    public string UserName { get; private set; }

    /// <summary>
    /// No argument is checked here, and a null is stored as given. The private setters keep all
    /// four values fixed for the life of the object.
    /// </summary>
    public ManagementConsoleConfiguration(IUserManagement userManagement,
                                          ISecurityOptionsManagement securityOptionsManagement,
                                          Action resetTimeOutAction,
                                          string userName)
    {
      UserName = userName;
      ResetTimeOutAction = resetTimeOutAction;
      SecurityOptionsManagement = securityOptionsManagement;
      UserManagement = userManagement;
    }
  }
}
