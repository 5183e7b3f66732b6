using System;
using System.Windows;

namespace NormeRex.Desktop.Shared
{
	/// <summary>
	/// This class adds logout monitoring security functionality to the basic WPF window 
	/// </summary>
	public class MonitoredWindow : Window
	{
		private bool _logoutMonitoringAdded;

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// Activation fires every time the window regains focus, so monitoring is added only
			// once per opening.
			if (!_logoutMonitoringAdded)
			{
				EnhancedSecurity.AddLogOutMonitoringForWindow(this);
				_logoutMonitoringAdded = true;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// Cleared so that a later activation adds the monitoring again.
			_logoutMonitoringAdded = false;
		}
	}
}
