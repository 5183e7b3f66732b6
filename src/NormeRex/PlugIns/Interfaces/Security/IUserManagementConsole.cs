/*
 * Declares console dialogs on top of the user session console. Both dialogs take an owner window
 * handle as an untyped object, the shared console configuration and logout monitoring.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces.Security
{
  public interface IUserManagementConsole : IUserSessionConsole
  {
    /// <summary>
    /// Each validator takes the users or groups and returns a string.
    /// </summary>
    void Display(object ownerWindowHandle, ManagementConsoleConfiguration configuration,
                 ILogOutMonitoring logOutMonitoring, IAuthorisation authorisation, ILogInLog logInLog,
                 IAuditTrail auditTrail, Func<IEnumerable<IUserSettings>, string> usersValidator,
                 Func<IEnumerable<AuthorisationGroup>, string> groupsValidator, string loggedInLastSummary);

    /// <summary>
    /// Returns a bool. The force flag is passed through to the implementation.
    /// </summary>
    bool DisplayChangePassword(object ownerWindowHandle, ManagementConsoleConfiguration configuration,
                                     ILogOutMonitoring logOutMonitoring, bool force);
  }
}
