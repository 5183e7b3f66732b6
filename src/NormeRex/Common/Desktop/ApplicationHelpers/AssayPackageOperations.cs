using System;
using System.Diagnostics;
using System.IO;
using log4net;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Provides methods to open assay packages such as analysis protocols and analysis results in their respective editors, launchers, etc.
    /// </summary>
    public class AssayPackageOperations : IAssayPackageOperations
    {
        private readonly INotificationService _popupNotificationService;

        /// <summary>
        /// Constructor to allow dependency injection to provide the notification service
        /// </summary>
        public AssayPackageOperations(INotificationService popupNotificationService)
        {
            _popupNotificationService = popupNotificationService;
        }

        /// <summary>
        /// Opens an analysis protocol or an analysis results file in Analysis.
        /// </summary>
        /// <param name="packageFullPath">
        /// File path of the assay package (may be analysis protocol or analysis results.)
        /// </param>
        /// <param name="isResults">
        /// If true, the package (file) is treated as analysis results for the notifications shown; otherwise as an analysis protocol (default is false).
        /// </param>
        /// <param name="args">String arguments sent to the assay package</param>
        public void LaunchAssayPackage(string packageFullPath, bool isResults = false, string args = "")
        {
            try
            {
                // A missing file gives a warning and returns without logging, unlike a failed
                // start, which is logged as an error.
                if (!File.Exists(packageFullPath))
                {
                    _popupNotificationService.Show(
                    $"The given assay {(!isResults ? "protocol" : "results")} could not be found at the specified location.",
                    "NormeRex",
                    NotificationType.Warning);

                    return;
                }

                // The path is wrapped in quotes so a path with spaces reaches the application as
                // one argument; args follow unquoted and may hold several arguments.
                Process.Start(NormeRexDesktopVariables.AnalysisAppPath, $"\"{packageFullPath}\" {args}");

                string assayPackageName = Path.GetFileName(packageFullPath);

                // The success notice comes after Process.Start, so it is skipped when the start
                // throws and only the error notice is shown.
                _popupNotificationService.Show(
                    $"{(isResults ? "Opening " : "Launching ")}{assayPackageName}...",
                    $"{(isResults ? "Opening Results" : "Launching Protocol")}",
                    NotificationType.Information);
            }
            catch (Exception ex)
            {
                // Every exception inside the try, including one from a notification call, is
                // logged and reported as a failed start.
                Logger.Write.Error(
                    $"Failed to {(!isResults ? "launch assay protocol" : "open assay results")} file at \"{packageFullPath}\"",
                    ex);

                TriggerAssayPackageOpeningFailedMessage("NormeRex Desktop Analysis");
            }
        }

        public void OpenLauncher(string packageFullPath)
        {
            try
            {
                // No file check is made here, so a missing package is passed on to the launcher as
                // given.
                Process.Start(NormeRexDesktopVariables.AnalysisLauncherAppPath, $"\"{packageFullPath}\"");
            }
            catch (Exception ex)
            {
                Logger.Write.Error(
                    $"Failed to open NormeRex Desktop Analysis Launcher with assay protocol file at \"{packageFullPath}\"",
                    ex);

                TriggerAssayPackageOpeningFailedMessage("NormeRex Desktop Analysis Launcher");
            }
        }

        public void OpenQuiPE(string packageFullPath)
        {
            try
            {
                // The notice is shown before the process starts, so it appears even when
                // Process.Start throws and the error notice follows it.
                _popupNotificationService.Show(
                    $"Opening",
                    $"Quick Protocol Editor",
                    NotificationType.Information);

                Logger.Write.Debug("NormeRex Desktop Quick Protocol Editor executed.");

                Process.Start(NormeRexDesktopVariables.QuiPEPath, $"\"{packageFullPath}\"");
            }
            catch (Exception ex)
            {
                Logger.Write.Error(
                    $"Failed to open NormeRex Desktop Quick Protocol Editor with assay protocol file at \"{packageFullPath}\"",
                    ex);

                TriggerAssayPackageOpeningFailedMessage("NormeRex Desktop Quick Protocol Editor");
            }
        }

        /// <summary>
        /// Shared by all three open methods so every failed start shows the same error text,
        /// differing only in the application name.
        /// </summary>
        private void TriggerAssayPackageOpeningFailedMessage(string applicationName)
        {
            _popupNotificationService.Show(
                $"{applicationName} could not be started at the moment. Please try reinstalling NormeRex Desktop or contact your administrator.",
                "NormeRex",
                NotificationType.Error);
        }
    }
}
