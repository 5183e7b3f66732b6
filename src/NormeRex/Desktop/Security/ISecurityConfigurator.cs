/*
 * Calls a desktop runtime makes to start security, read report and Word protection settings, and
 * open the setup, summary and management tools. The launch methods share suppressNotifications and
 * synchronous flags, both false by default.
 */
using NormeRex.Data.Xml;
using System.Windows;

namespace NormeRex.Desktop.Security
{
	/// <summary>
	/// Used by desktop run-times, e.g. Workstation, for security.
	/// Tells the runtimes to set security up, whether they can query about security settings, etc.
	/// </summary>
	public interface ISecurityConfigurator
	{
		string GetReportProtectionPassword();
		ReportProtectWord GetWordProtectionLevel();

		bool Init(Window ownerWindow, bool suppressNotifications = false);

		/// <summary>
		/// Only setup reports a bool. Here and in LaunchSecurityManagement, args is a params array,
		/// so callers may leave it out.
		/// </summary>
		bool LaunchSecuritySetup(bool suppressNotifications = false, bool synchronous = false, params string[] args);

		void LaunchSecurityConfigurationSummary(bool suppressNotifications = false, bool synchronous = false);

		void LaunchSecurityManagement(bool suppressNotifications = false, bool synchronous = false, params string[] args);

	}
}
