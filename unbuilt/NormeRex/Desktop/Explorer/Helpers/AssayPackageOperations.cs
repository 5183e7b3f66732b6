/*
 * Starts the desktop analysis programs as separate processes for an assay package file and reports
 * the outcome in popup notifications. LaunchAssayPackage checks that the file exists, then runs
 * the analysis app on it. OpenLauncher hands the file to the launcher app without that check.
 * LaunchProtocolWizard runs the new-protocol wizard and passes the saved protocol to
 * LaunchAssayPackage. Every failure in the launch methods is logged and turned into an error popup
 * rather than thrown to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;

using NormeRex.Common;
using NormeRex.Common.Desktop.Notifications;
using NormeRex.Desktop.ProtocolWizard;

namespace NormeRex.Desktop.Explorer.Helpers
{
    public static class AssayPackageOperations
    {
        private const string Caption = "NormeRex";

        /// <summary>
        /// The isResults flag only changes the wording of the popups and the log entry; both kinds
        /// of file start the same program.
        /// </summary>
        public static void LaunchAssayPackage(string packageFullPath, bool isResults = false, string args = "")
        {
            try
            {
                // A missing file gives a warning and returns before any process is started, so no
                // error is logged for it.
                if (!File.Exists(packageFullPath))
                {
                    PopupNotification.Show(string.Concat("The given assay ", isResults ? "results" : "protocol", " could not be found at the specified location."), Caption, NotificationType.Warning, PopupNotification.NotificationDelay);
                    return;
                }

                // The path is quoted so that spaces in it survive, and args follows after one
                // space; with the default empty args the command line ends in that trailing space.
                Process.Start(NormeRexDesktopVariables.AnalysisAppPath, string.Format("\"{0}\" {1}", packageFullPath, args));
                string packageName = Path.GetFileName(packageFullPath);
                PopupNotification.Show(
                    string.Concat(
                        isResults ? "Opening " : "Launching ",
                        packageName, "..."),
                        isResults ? "Opening Results" : "Launching Protocol", NotificationType.Success, PopupNotification.NotificationDelay);
            }
            catch (Exception ex)
            {
                Logger.Write.Error(string.Format("Failed to {0} file at \"{1}\"", isResults ? "open assay results" : "launch assay protocol", packageFullPath), ex);
                PopupNotification.Show("NormeRex Desktop Analysis could not be started at the moment. Please try reinstalling NormeRex Desktop or contact your administrator.", Caption, NotificationType.Error, PopupNotification.NotificationDelay);
            }
        }

        public static void OpenLauncher(string packageFullPath)
        {
            try
            {
                // No existence check is made here, so a missing file reaches the launcher
                // unchanged.
                Process.Start(NormeRexDesktopVariables.AnalysisLauncherAppPath, string.Format("\"{0}\"", packageFullPath));
            }
            catch (Exception ex)
            {
                Logger.Write.Error(string.Format("Failed to open NormeRex Desktop Analysis Launcher with assay protocol file at \"{0}\"", packageFullPath), ex);
                PopupNotification.Show("NormeRex Desktop Analysis Launcher could not be started at the moment. Please try reinstalling NormeRex Desktop or contact your administrator.", Caption, NotificationType.Error, PopupNotification.NotificationDelay);
            }
        }

        public static void LaunchProtocolWizard()
        {
            ProtocolWizardResult result = NormeRex.Desktop.ProtocolWizard.ProtocolWizard.ShowNewProtocolWizard();
            // The protocol is started only when the wizard succeeded and asked for a launch; false
            // selects the protocol wording.
            if (result.IsSuccess)
            {
                if (result.ShouldLaunchProtocol)
                {
                    AssayPackageOperations.LaunchAssayPackage(result.ProtocolPath, false, result.LaunchArgs);
                }
            }
        }
    }
}
