using System;
using System.Windows;
using log4net.Repository.Hierarchy;
using Unity;

namespace NormeRex.Common.Desktop
{
	/// <summary>
	/// WPF base window that registers itself with the Security Monitor for log-out monitoring when first activated
	/// </summary>
	public abstract class MonitoredWindow : Window, IDiWindow
	{
		protected MonitoredWindow()
		{

		}

		/// <summary>
		/// Ensures the window registers with the security monitor at most once per open, even
		/// though Activated fires on every focus change.
		/// </summary>
		private bool _added;

		#region Unity

		[Dependency]
		public IUnityContainer Container { get; set; }

		/// <summary>
		/// Resolved on each access; without a registration, monitoring is skipped rather than
		/// failing.
		/// </summary>
		private ISecurityMonitor SecurityMonitor => Container.IsRegistered<ISecurityMonitor>() ? Container.Resolve<ISecurityMonitor>() : null ;

		#endregion

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			if (!_added)
			{
				SecurityMonitor?.AddLogOutMonitoringForWindow(this);
				_added = true;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Cleared so the flag reflects the closed state; a closed WPF window cannot be shown
			// again.
			_added = false;
		}
	}
}
