/*
 * Builds default report paths and exports analysis reports. A converter resolved for the request
 * produces the report, which is then copied to a macro-expanded destination, optionally certified
 * and opened, with audit entries and a notification reflecting the outcome. Services are looked up
 * in the dependency container on each property access, so the class keeps only the container.
 * ExportReport wraps the export in a notification scope and turns macro, target-path and other
 * exceptions into error outcomes. RunExport only runs the converter, without copying, certifying,
 * opening or notifying.
 */
using System;
using System.IO;
using ImportWizard;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Security;
using NormeRex.Macro.Desktop;
using NormeRex.Macro.Desktop.Utility;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Analysis.Core
{
    public class Reporting
    {
        private readonly IDependencyContainer container;

        public Reporting(IDependencyContainer container)
        {
            // A null container is rejected here so every later service lookup can rely on it.
            if (container == null) throw new ArgumentNullException(nameof(container));
            this.container = container;
        }

        private IDependencyContainer Container => container;

        /// <summary>
        /// Each of these properties resolves its service again at every access instead of keeping
        /// it in a field.
        /// </summary>
        private ICertificateGenerator CertificateGenerator => Container.Resolve<ICertificateGenerator>();

        private ISecurityManagerClient Client => Container.Resolve<ISecurityManagerClient>();

        private IProtectedFileOperations FileOperations
            => Container.Resolve<IProtectedFileOperations>();

        private IRootMacroSource RootMacroSource => Container.Resolve<IRootMacroSource>();

        private TargetPathManager MacroManager => Container.Resolve<TargetPathManager>();

        private INotificationService NotificationService
            => Container.Resolve<INotificationService>();

        private IAssayPackageExports Assay => Container.Resolve<IAssayPackageExports>();

        private IResolver Context => Container.Resolve<IResolver>();

        private ILog Log => Container.Resolve<ILog>();

        #region Default Report File Path
        /// <summary>
        /// Returns the default reports path macro with its file name set from the assay; for
        /// example, a protocol base of "Assay1" gives FileName "Assay1", while a null or empty
        /// protocol base falls back to the results file name base.
        /// </summary>
        internal FilePath CreateReportFilePath()
        {
            var protocolFileName = Assay.GetProtocolFileNameBase();

            var macro = MacroManager.GetDefaultReportsFilePathMacro();

            macro.FileName = string.IsNullOrEmpty(protocolFileName)
                ? Assay.GetResultsFileNameBase()
                : protocolFileName;

            return macro;
        }
        #endregion


        #region Report Exporting
        /// <summary>
        /// Exceptions from the export are caught by type and turned into ExportOutcome errors after
        /// the notification is marked failed, so callers normally get an outcome rather than an
        /// exception.
        /// </summary>
        internal ExportOutcome ExportReport(ExportRequest exportSetout)
        {
            // The null-conditional check rejects both a null request and a request without
            // configuration, reporting either case under the request's parameter name.
            if (exportSetout?.Configuration == null) throw new ArgumentNullException(nameof(exportSetout));

            var extension = exportSetout.Configuration.GetExportResultsExtension();
            // The scope is created before the export so every catch branch can mark it as failed;
            // ShowNotifications is passed through to it.
            var notification = new NotificationScope(NotificationService, "Exporting report...", "Exporting...", exportSetout.ShowNotifications);
            try
            {
                var exportInformation = PerformReportExport(exportSetout);
                if (exportInformation.HasError)
                {
                    UpdateSuccessNotification(notification, exportInformation.OutputFilePath);
                }
                else
                {
                    UpdateNotification(notification, exportInformation.ErrorMessage);
                }

                return exportInformation;
            }
            catch (InvalidTargetPathMacrosException)
            {
                UpdateNotification(notification);
                return
                    ExportOutcome.ForError(
                        RichTextMessage.CreateEscaped(
                            "Could not export to target using macros " + exportSetout.Configuration.Destination.Folder + "\\" +
                            exportSetout.Configuration.Destination.FileName + "."));
            }
            catch (TargetPathException e)
            {
                UpdateNotification(notification);
                return ExportOutcome.ForError(
                    "Could not export to " +
                    GetOutputFileName(extension, exportSetout, true) +
                    ": " + e.Message);
            }
            catch (Exception e)
            {
                var fileName = GetOutputFileName(extension, exportSetout, true);
                Log.Error("Export to " + fileName + " failed.", e);
                UpdateNotification(notification);
                return ExportOutcome.ForError("Could not export to " + GetOutputFileName(extension, exportSetout, true) + ".");
            }
        }

        /// <summary>
        /// Runs only the converter; copying, certification, opening, audit entries and
        /// notifications are skipped, and exceptions are not caught here.
        /// </summary>
        internal ExportOutcome RunExport(ExportRequest exportSetout)
        {
            return GetExportInformation(exportSetout);
        }

        /// <summary>
        /// Converts the report, then copies the converter's output to a unique destination path,
        /// certifies and optionally opens that copy, and returns its path.
        /// </summary>
        private ExportOutcome PerformReportExport(ExportRequest exportSetout)
        {
            var exportInformation = GetExportInformation(exportSetout);
            if (!exportInformation.HasError)
            {
                return ExportOutcome.ForError(
                    "Could not export to " +
                    GetOutputFileName(exportSetout.Configuration.GetExportResultsExtension(), exportSetout, true) +
                    ": " + string.Format("{0}.", exportInformation.ErrorMessage));
            }

            // Only the extension of the converter's output is taken, so the destination keeps the
            // format the converter wrote.
            var fullExportFilePath = Path.GetExtension(exportInformation.OutputFilePath);
            var fileName = GetOutputFileName(fullExportFilePath, exportSetout);

            // Copying has to come first, because certification and opening both act on the
            // destination file, not on the converter's output.
            TryCopyReportFile(exportInformation.OutputFilePath, fileName, exportSetout);
            CertifyReport(fileName, exportSetout);
            TryOpenReport(exportSetout, fileName);

            return ExportOutcome.ForFilePath(fileName);
        }

        /// <summary>
        /// AppendNumberToFileName is inverted into useOriginalFileName, so when numbering is off
        /// the unique-path lookup is asked to keep the original name.
        /// </summary>
        private string GetOutputFileName(string extension, ExportRequest exportSetout, bool validatePath = false)
        {
            return GetOutputFileName(extension, exportSetout.Configuration.Destination, !exportSetout.Configuration.AppendNumberToFileName, validatePath);
        }

        private void TryOpenReport(ExportRequest exportSetout, string outputFileName)
        {
            if (exportSetout.Configuration.OpenReport)
            {
                OpenOutputFile(outputFileName);
            }
        }

        /// <summary>
        /// The resolver picks a converter for the request, and that converter produces the outcome
        /// carrying the output path or an error message.
        /// </summary>
        private ExportOutcome GetExportInformation(ExportRequest exportSetout)
        {
            return Context.Resolve(exportSetout).Convert(exportSetout);
        }

        /// <summary>
        /// Expands the destination with the report-export macros; without validation it uses
        /// GetUniqueFilePath, and with validation it uses GetFilePathNonValidated, which ignores
        /// useOriginalFileName.
        /// </summary>
        private string GetOutputFileName(string extension, FilePath destination, bool useOriginalFileName = false, bool validatePath = false)
        {
            var macros = RootMacroSource.GetMacros(KnownMacroContexts.ReportPathExport);
            return !validatePath ?
                MacroManager.GetUniqueFilePath(destination, extension, macros, useOriginalFileName) :
                MacroManager.GetFilePathNonValidated(destination, extension, macros);
        }

        /// <summary>
        /// Creates the destination folder through the protected file operations when it is missing,
        /// then copies the file and writes an audit entry for the configuration's operation.
        /// </summary>
        private void TryCopyReportFile(string outputFilePath, string outputFileName, ExportRequest exportSetout)
        {
            FileOperations.Execute(f =>
                                       {
                                           var directory = Path.GetDirectoryName(f);
                                           // A bare file name has no directory part, so there is
                                           // nothing to create.
                                           if (string.IsNullOrEmpty(directory) || Directory.Exists(directory)) return;

                                           Directory.CreateDirectory(directory);
                                       },
                outputFileName);
            FileOperations.Copy(outputFilePath, outputFileName, false, true);
            Client.AddAuditTrailEntryOperation(exportSetout.Configuration.GetOperation(), "Report exported to: " + outputFileName);
        }

        private void CertifyReport(string reportPath, ExportRequest exportSetout)
        {
            // Certifies only when the request allows it, the security client is enabled and the
            // client grants CertifyExports; the audit entry is written only after a certificate
            // was generated.
            if (!exportSetout.CanCertify || !Client.IsEnabled || !Client.CanPerformOperation(Operations.CertifyExports, false, false)) return;
            CertificateGenerator.GenerateCertificate(reportPath);

            Client.AddAuditTrailEntryOperation(Operations.CertifyExports, "Exported file \"" + reportPath + "\" certified.");
        }

        /// <summary>
        /// Marks the scope as an error and completes it with the given message, or with a generic
        /// prompt to check export settings when the message is null or empty; a null scope is
        /// ignored.
        /// </summary>
        private void UpdateNotification(NotificationScope notification, string failureMessage = null)
        {
            void Update(INotificationController controller)
            {
                controller.Complete(
                    !string.IsNullOrEmpty(failureMessage)
                        ? failureMessage
                        : "Failed to export report. Please check export settings.",
                        "Export Failed",
                        null,
                        false);
            }
            notification?.WithController(controller => controller.ChangeType(NotificationType.Error));
            notification?.WithController(Update);
        }

        /// <summary>
        /// Completes the scope with a message naming the exported path; a null scope is ignored.
        /// </summary>
        private void UpdateSuccessNotification(NotificationScope notification, string outputFilePath)
        {
            void Update(INotificationController controller)
            {
                controller.Complete("Report exported to \"" + outputFilePath + "\".",
                    "Export Complete",
                    null,
                    false);
            }
            notification?.WithController(Update);
        }
        #endregion
        #region Opening Output Files

        /// <summary>
        /// Hands the path to Process.Start so the associated application opens it; start failures
        /// are logged and not rethrown, so they never fail the export.
        /// </summary>
        public void OpenOutputFile(string outputFilePath)
        {
            try
            {
                System.Diagnostics.Process.Start(outputFilePath);
            }
            catch (Exception exception)
            {
                Log.Error("Unable to start a third-party application for opening a file \"" + outputFilePath + "\".", exception);
            }
        }
        #endregion
    }
}
