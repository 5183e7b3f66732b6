/*
 * Starts external desktop applications for assay package files and reports the outcome through
 * notifications and the log. LaunchAssayPackage checks the extension first and then that the file
 * exists. It then starts the analysis app with the quoted path plus any extra arguments, and shows
 * a notification worded for a protocol or a results file. OpenLauncher and OpenProtocolEditor
 * start their own apps with the quoted path and make no checks. In all three, an exception is
 * logged and turned into a notification that names the app that failed.
 */
using System;
using Shared;
using System.Diagnostics;
using System.IO;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Launcher
{
	public class PackageEditors : IPackageEditors
	{
		readonly INotificationService notificationService;
		readonly INormeRexDesktopLocations locations;
		readonly ILog log;

		public PackageEditors(INotificationService notificationService, INormeRexDesktopLocations locations, ILog log)
		{
			// Null dependencies are rejected here, so every later member uses them without checks.
			this.notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
			this.locations = locations ?? throw new ArgumentNullException(nameof(locations));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		INotificationService NotificationService => notificationService;

		INormeRexDesktopLocations Locations => locations;

		ILog Log => log;

		void ShowUnsupportedFileNotification(string packageFullPath)
		{
			var notification = NotificationService.Show(StringConcat3.Concat("The given file ", Path.GetFileName(packageFullPath), " is not supported."), header: "NormeRex", type: NotificationType.Error, overrideOptions: NotificationOptionsHolder.DefaultOptions);
		}

		/// <summary>
		/// The match is case-sensitive, so "run.ASSAY-PROTOCOL" is rejected, and a path with no
		/// extension gives an empty extension and false.
		/// </summary>
		bool IsSupportedPackage(string packageFullPath)
		{
			string extension = Path.GetExtension(packageFullPath);
			if (StringEquality.AreEqual(extension, ".assay-protocol"))
			{
				return true;
			}
			return StringEquality.AreEqual(extension, ".assay-results");
		}

		public void LaunchAssayPackage(string packageFullPath, string args = "")
		{
			// This check runs outside the try, so an unsupported file only gets a notification and
			// nothing is logged.
			if (!IsSupportedPackage(packageFullPath))
			{
				ShowUnsupportedFileNotification(packageFullPath);
				return;
			}

			try
			{
				// Only the two supported extensions get this far, so false here always means a
				// results file.
				bool isProtocol = StringEquality.AreEqual(Path.GetExtension(packageFullPath), ".assay-protocol");
				if (!File.Exists(packageFullPath))
				{
					// For a results file this reads "The given assay results could not be found at
					// the specified location."
					var notification = NotificationService.Show(StringConcat3.Concat("The given assay ", GetPackageKind(isProtocol).ToLower(), " could not be found at the specified location."), header: "NormeRex", type: NotificationType.Error, overrideOptions: NotificationOptionsHolder.DefaultOptions);
					return;
				}

				// Quoting keeps a path with spaces as one argument, and args follow after a space.
				// With the default empty args the line ends in a space, e.g. "\"C:\a
				// b\x.assay-results\" ".
				var process = Process.Start(Locations.AnalysisAppPath, StringConcat4.Concat("\"", packageFullPath, "\" ", args));

				var fileName = Path.GetFileName(packageFullPath);
				// For "run.assay-protocol" the texts are "Launching run.assay-protocol..." and
				// "Launching Protocol", and for a results file they are "Opening ..." and "Opening
				// Results".
				var launchNotification = NotificationService.Show(StringConcat4.Concat(GetActionText(isProtocol), " ", fileName, "..."), StringConcat3.Concat(GetActionText(isProtocol), " ", GetPackageKind(isProtocol)), overrideOptions: NotificationOptionsHolder.DefaultOptions);
			}
			catch (Exception ex)
			{
				// This catches failures from the existence check, the process start and the
				// notification alike.
				Log.Error(StringConcat2.Concat("Failed to open NormeRex.Desktop.Analysis with ", packageFullPath), ex);
				ShowStartFailedNotification("NormeRex Desktop Analysis");
			}
		}

		string GetActionText(bool isProtocol)
		{
			if (isProtocol)
			{
				return "Launching";
			}
			return "Opening";
		}

		string GetPackageKind(bool isProtocol)
		{
			var results = "Results";
			if (isProtocol)
			{
				return "Protocol";
			}
			return results;
		}

		public void OpenLauncher(string packageFullPath)
		{
			try
			{
				// There is no extension or existence check here, so the launcher gets whatever
				// path is passed.
				var process = Process.Start(Locations.AnalysisLauncherAppPath, StringConcat3.Concat("\"", packageFullPath, "\""));
			}
			catch (Exception ex)
			{
				Log.Error(StringConcat3.Concat("Failed to open NormeRex Desktop Analysis Launcher with assay protocol file at \"", packageFullPath, "\""), ex);
				ShowStartFailedNotification("NormeRex Desktop Analysis Launcher");
			}
		}

		public void OpenProtocolEditor(string packageFullPath)
		{
			try
			{
				// The notification and debug entry come before the start, so when the start fails
				// they are still shown, followed by the failure notification.
				var notification = NotificationService.Show("Opening", "Quick Protocol Editor", overrideOptions: NotificationOptionsHolder.DefaultOptions);
				Log.Debug("NormeRex Desktop Quick Protocol Editor executed.", ExceptionHolder.NullException);

				var process = Process.Start(Locations.ProtocolEditorAppPath, StringConcat3.Concat("\"", packageFullPath, "\""));
			}
			catch (Exception ex)
			{
				Log.Error(StringConcat3.Concat("Failed to open NormeRex Desktop Quick Protocol Editor with assay protocol file at \"", packageFullPath, "\""), ex);
				ShowStartFailedNotification("NormeRex Desktop Quick Protocol Editor");
			}
		}

		void ShowStartFailedNotification(string applicationName)
		{
			// The application name is prepended to one fixed failure message shared by all three
			// launch methods.
			var notification = NotificationService.Show(StringConcat2.Concat(applicationName, " could not be started at the moment. Please try reinstalling NormeRex Desktop or contact your administrator."), header: "NormeRex", type: NotificationType.Error, overrideOptions: NotificationOptionsHolder.DefaultOptions);
		}
	}
}
