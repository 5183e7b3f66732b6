/*
 * Runs an external export plug-in on a report. CreateExportResult first chooses the plug-in file,
 * either the configured custom file or the one preconfigured for the configuration, and it must
 * exist. It then builds the plug-in's input data from the report and the output path. Next it
 * swaps in a same-named plug-in from the desktop export methods folder if there is one, and
 * finally executes the plug-in with the configuration's settings XML. Missing-file failures raise
 * a popup and a SAAM message. Every failure is returned as an error outcome.
 */
using System;
using System.IO;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Reporting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace ImportWizard
{
    internal class PluginExportStrategy : ExportStrategyBase
    {
        /// <summary>
        /// Resolved once, at construction. The desktop locations below are resolved again on every
        /// access.
        /// </summary>
        private readonly ExportPluginManager _pluginManager;

        public PluginExportStrategy(IDependencyContainer container) : base(container)
        {
            _pluginManager = container.Resolve<ExportPluginManager>();
        }

        private ExportPluginManager PluginManager
        {
            get
            {
                return _pluginManager;
            }
        }

        private INormeRexDesktopLocations NormeRexDesktopLocations
        {
            get
            {
                return Container.Resolve<INormeRexDesktopLocations>();
            }
        }

        protected override ExportOutcome CreateExportResult(string path, ExportRequest args)
        {
            try
            {
                // Returns null with a message on failure. An empty custom location gives only the
                // message, while a missing file also shows the popup and SAAM notifications.
                string reportExportPluginPath = GetReportExportPluginPathFromConfiguration(args.Configuration, args.ConfigName, out string errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText(errorMessage));
                }

                // The full form of the sandbox path is passed, so the report data carries an
                // absolute output location even if the sandbox returned a relative one.
                IExportReportData exportReportData = ExportReportHelpers.GetExportReportData(args.ReportFilePath, Path.GetFullPath(path), out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // Only this failure is logged here. The path-lookup errors above are surfaced
                    // through notifications.
                    Log.Error(errorMessage);
                    return ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText(errorMessage));
                }

                // Runs after the existence check, so the file that was validated is the configured
                // one, while the file actually executed may be a same-named file from the export
                // methods folder.
                reportExportPluginPath = GetReportExportPluginPath(reportExportPluginPath);
                // The settings XML is null when either ExportPluginOptions or its Settings is
                // null, and the plug-in then runs without settings.
                ExportReportResults exportResult = PluginManager.ExecuteExportPlugin(reportExportPluginPath, exportReportData, DataHub.GetIsPluginMTA(), args.Configuration.ExportPluginOptions?.Settings?.OuterXml);

                // On success the outcome points at the plug-in's reported Result, which need not
                // be the sandbox path generated by Convert.
                return exportResult.IsSuccess ? ExportOutcome.ForFilePath(exportResult.Result) : ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText(exportResult.ErrorMessage));
            }
            catch (Exception ex)
            {
                // Exceptions from any step above end here. The user gets both a popup and an error
                // outcome with the report file named, and the full details go only to the log.
                string errorMessage = String.Concat("Failed to export report file ", args.ReportFilePath, ".");
                Log.Error(String.Concat(errorMessage, " Details:\r\n"), ex);
                IDisposable _ = PopupNotificationService.Show(errorMessage, "Export Failed", NotificationType.Warning);
                return ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText(errorMessage));
            }
        }

        /// <summary>
        /// Looks up the plug-in name of the chosen file and returns the first file in the export
        /// methods folder with the same name. For example, a custom file whose name matches a file
        /// already in that folder runs that folder copy instead. When nothing matches, the original
        /// path is returned unchanged.
        /// </summary>
        private string GetReportExportPluginPath(string pluginPath)
        {
            string pluginName = PluginManager.GetPluginName(pluginPath);
            // EnumerateFiles without a search option lists only top-level files in an unspecified
            // order, so when several files share the name, whichever comes first wins.
            foreach (var exportPluginPath in Directory.EnumerateFiles(NormeRexDesktopLocations.ExportMethodsFolderPath))
            {
                string exportPluginName = PluginManager.GetPluginName(exportPluginPath);
                // String.Equals compares ordinally and case-sensitively, so names differing only
                // in case do not match.
                if (String.Equals(pluginName, exportPluginName))
                {
                    return exportPluginPath;
                }
            }

            return pluginPath;
        }

        /// <summary>
        /// A custom location is used only when the options say Custom. Every other location falls
        /// back to the preconfigured path.
        /// </summary>
        private string GetReportExportPluginPathFromConfiguration(ResultsExport resultsConfigOptionSet, string configName, out string errorMessage)
        {
            errorMessage = null;
            string exportPluginPath;

            if (resultsConfigOptionSet.ExportPluginOptions.ExportPluginLocation == ResultsExportExportPluginOptionsExportPluginLocation.Custom)
            {
                if (String.IsNullOrEmpty(resultsConfigOptionSet.ExportPluginOptions.ExportPluginCustomLocation))
                {
                    errorMessage = "Please specify export plugin file.";
                    return null;
                }

                exportPluginPath = resultsConfigOptionSet.ExportPluginOptions.ExportPluginCustomLocation;
            }
            else
            {
                exportPluginPath = GetPreconfiguredExportPluginPath(resultsConfigOptionSet, configName);
            }

            // File.Exists also returns false for null, empty or unreadable paths, so an empty
            // preconfigured path also ends in the missing-file branch.
            if (File.Exists(exportPluginPath))
            {
                return exportPluginPath;
            }

            errorMessage = "Export plugin file is missing or inaccessible.";
            ShowNotAbleToFindTransformationFileNotification(errorMessage, exportPluginPath);
            return null;
        }

        private void ShowNotAbleToFindTransformationFileNotification(string errorMessage, string pluginPath)
        {
            // The handle returned by Show is not kept or disposed here.
            IDisposable _ = PopupNotificationService.Show(errorMessage, "Export Failed", NotificationType.Warning);
            SaamProvider.Display(KnownNotifications.ExportFileCouldNotBeFound, SaamMessageType.Error, true, false, @"The export failed because the export plugin file could not be found at " + pluginPath + ". Use the Export Wizard to review and update the setting.");
        }

        /// <summary>
        /// When AsPreviewResultsExport yields null, the plug-in file is looked up in the protocol's
        /// unpacked folder under the name derived from the configuration name. Otherwise the report
        /// data resolver supplies the path.
        /// </summary>
        private string GetPreconfiguredExportPluginPath(ResultsExport resultsConfigOptionSet, string configName)
        {
            if (PreviewResultsExportCast.AsPreviewResultsExport(resultsConfigOptionSet) == null)
            {
                return Path.Combine(Package.Protocol.UnPackedFolder, ReportingHelper.GetExportPluginName(configName));
            }

            return ExportReportHelpers.GetExportPluginPath(resultsConfigOptionSet, configName);
        }
    }
}
