/*
 * Session console contract that displays an audit trail and receives a time-out reset callback.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	public interface IAuditTrailConsole: IUserSessionConsole
	{
		void Display(IAuditTrail auditTrail, Action resetTimeOutAction);
	}
}
