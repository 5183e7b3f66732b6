/*
 * Produces an XSLT export by applying a transformation file to the report and writing the result
 * to the generated sandbox path. The transformation comes from the configured custom location or
 * from the preconfigured source for the configuration, and it must exist. A missing file raises a
 * popup and a SAAM message.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Reporting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using Path = System.IO.Path;

namespace ImportWizard
{
    internal class XsltExportStrategy : ExportStrategyBase
    {
        public XsltExportStrategy(IDependencyContainer container) : base(container)
        {
        }

        protected override ExportOutcome CreateExportResult(string path, ExportRequest args)
        {
            // errorMessage may be set by the lookup here or by the transform below, and the check
            // that follows covers both.
            string xslTransformationPath = GetXslTransformationPathFromConfiguration(args.Configuration, args.ConfigName, out string errorMessage);
            // The transform runs only when the lookup found an existing file, so a lookup failure
            // goes straight to the error outcome.
            if (!String.IsNullOrEmpty(xslTransformationPath))
            {
                bool success = ReportingCore.XslTransformExport(args.ReportFilePath, path, xslTransformationPath, out errorMessage);
            }

            // Whether the export succeeded is decided by errorMessage alone: if it is empty, the
            // sandbox path is returned as the result.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return ExportOutcome.ForError(StringToRichTextMessageConverter.ToRichText(errorMessage));
            }

            return ExportOutcome.ForFilePath(path);
        }

        /// <summary>
        /// An empty custom location returns its message without notifications. Only a path that
        /// does not point at an existing file triggers the popup and the SAAM message.
        /// </summary>
        private string GetXslTransformationPathFromConfiguration(ResultsExport constResultsConfigOptionSet, string configName, out string errorMessage)
        {
            errorMessage = null;
            string xslTransformationPath;

            if (constResultsConfigOptionSet.XsltOptions.XsltLocation == ResultsExportXsltOptionsXsltLocation.Custom)
            {
                if (String.IsNullOrEmpty(constResultsConfigOptionSet.XsltOptions.XsltCustomLocation))
                {
                    errorMessage = "Please specify XSLT transformation file.";
                    return null;
                }

                xslTransformationPath = constResultsConfigOptionSet.XsltOptions.XsltCustomLocation;
            }
            else
            {
                xslTransformationPath = GetPreconfiguredXslTransformationPath(constResultsConfigOptionSet, configName);
            }

            // File.Exists returns false for null or empty paths, so a preconfigured lookup that
            // yields nothing is reported as a missing file.
            if (System.IO.File.Exists(xslTransformationPath))
            {
                return xslTransformationPath;
            }

            errorMessage = "XSLT transformation file is missing or inaccessible.";
            ShowNotAbleToFindTransformationFileNotification(errorMessage, xslTransformationPath);
            return null;
        }

        /// <summary>
        /// Shows the short message as a warning popup without keeping its handle, and shows a SAAM
        /// error naming the path that was checked.
        /// </summary>
        private void ShowNotAbleToFindTransformationFileNotification(string errorMessage, string transformationPath)
        {
            IDisposable _ = PopupNotificationService.Show(errorMessage, "Export Failed", NotificationType.Warning);
            SaamProvider.Display(KnownNotifications.ExportFileCouldNotBeFound, SaamMessageType.Error, true, false, @"The export failed because the XSLT transformation file could not be found at " + transformationPath + ". Use the Export Wizard to review and update the setting.");
        }

        /// <summary>
        /// The lookup is tried in this order: the protocol's XSLT path when AsPreviewResultsExport
        /// yields null; a named preconfigured file in the assay XSLT folder; and otherwise the path
        /// from the report data resolver.
        /// </summary>
        private string GetPreconfiguredXslTransformationPath(ResultsExport resultsConfigOptionSet, string configName)
        {
            if (PreviewResultsExportCast.AsPreviewResultsExport(resultsConfigOptionSet) == null)
            {
                return ReportingHelper.GetInProtocolXslTransformPath(Package.Protocol, configName);
            }

            // A file name set in the options wins over the resolver. Path.Combine joins it to the
            // assay XSLT folder, and a rooted name replaces the folder entirely.
            if (!String.IsNullOrEmpty(resultsConfigOptionSet.XsltOptions.PreconfiguredOptionXSLTFileName))
            {
                return Path.Combine(AssayData.XsltFolderPath, resultsConfigOptionSet.XsltOptions.PreconfiguredOptionXSLTFileName);
            }

            return ExportReportHelpers.GetXsltPath(resultsConfigOptionSet, configName);
        }
    }
}
