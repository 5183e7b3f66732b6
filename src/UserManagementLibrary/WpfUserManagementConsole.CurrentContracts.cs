using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Interfaces.Security;

namespace UserManagementLibrary
{
	/// <summary>
	/// The console's members as the current <see cref="IUserManagementConsole"/> has them: the log out monitoring
	/// they are given is not used by these windows, which reset the session time-out themselves.
	/// </summary>
	public partial class WpfUserManagementConsole
	{
		public void Display(object ownerWindowHandle, ManagementConsoleConfiguration configuration, ILogOutMonitoring logOutMonitoring,
			IAuthorisation authorisation, ILogInLog logInLog, IAuditTrail auditTrail, Func<IEnumerable<IUserSettings>, string> usersValidator,
			Func<IEnumerable<AuthorisationGroup>, string> groupsValidator, string loggedInLastSummary)
		{
			Display(ownerWindowHandle, configuration, authorisation, logInLog, auditTrail, usersValidator, groupsValidator, loggedInLastSummary);
		}

		public bool DisplayChangePassword(object ownerWindowHandle, ManagementConsoleConfiguration configuration, ILogOutMonitoring logOutMonitoring, bool force)
		{
			return DisplayChangePassword(ownerWindowHandle, configuration, force);
		}
	}
}
