/*
 * Passes each window given to Register on to the log-out monitoring service supplied at
 * construction, which must not be null.
 */
namespace Auditing
{
    using System;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.Security.Data.Interfaces;

	internal class SecurityMonitor : ISecurityMonitor
	{
		public SecurityMonitor(ILogOutMonitoring logOutMonitoring)
		{
			if (logOutMonitoring == null)
			{
				throw new ArgumentNullException(nameof(logOutMonitoring));
			}

			LogOutMonitoring = logOutMonitoring;
		}

        private ILogOutMonitoring LogOutMonitoring { get; }

        public void Register(object window)
		{
			LogOutMonitoring.MonitorWindow(window);
		}
	}
}
