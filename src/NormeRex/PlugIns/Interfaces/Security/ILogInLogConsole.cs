/*
 * Session console contract that displays a login log and receives a time-out reset callback.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	public interface ILogInLogConsole: IUserSessionConsole
	{
		void Display(ILogInLog logInLog, Action resetTimeOutAction);
	}
}
