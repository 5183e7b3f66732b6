using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	/// <summary>
	/// The <see cref="ILogOutMonitoring"/> interface defines methods to monitoring a secondary window, so to logout user session automatically when secondary window is closed.
	/// </summary>
	public interface ILogOutMonitoring: IDisposable
	{
		/// <summary>
		/// Alerts the monitoring of a new open secondary window
		/// </summary>
		/// <param name="secondaryWindow">A secondary window instance that implements <i>System.IDisposable</i> interface</param>
		void MonitorWindow(object secondaryWindow);
	}
}
