/*
 * Runs automatic measurement imports and decides whether each result is loaded into the protocol
 * data hub. Both runners call DoImport and wrap the outcome in an AutomaticImportResult. The
 * signature runner also attaches metadata from an ISignatureImporter, but only after a successful
 * import. ImportConfigProvider2 exposes measurements, layout, unpacked folder and import
 * configurations from a data hub and package, and it flattens target collections.
 * ImportIntegrityHandler inspects a finished result, reports errors or warnings through the Saam
 * provider and the log, and on acceptance saves the result and marks the package edited.
 */
using System;
using System.Collections.Generic;
using NormeRex;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace ImportWizard
{
    internal class SignatureImportRunner : ImporterBase
    {
        /// <summary>
        /// Resolved once in the constructor, so the container must already hold an
        /// ISignatureImporter registration when the runner is built.
        /// </summary>
        private readonly ISignatureImporter saam3dSignatureImporter;

        public SignatureImportRunner(IDependencyContainer container)
            : base(container)
        {
            saam3dSignatureImporter = container.Resolve<ISignatureImporter>();
        }

        private ISignatureImporter SignatureImporter { get { return saam3dSignatureImporter; } }
		
		public override AutomaticImportResult PerformImport(ImportSetout importSetout, ImportSource importSource)
        {
            // Only importSetout is checked; importSource is dereferenced for File, so a null
            // source throws NullReferenceException instead.
            if (importSetout == null) throw new ArgumentNullException("importSetout");

            var importResult = DoImport(importSetout, importSource);

            // On failure the signature importer is not called and the certification metadata stays
            // null.
            if (!importResult.Success)
            {
                return new AutomaticImportResult(importSource.File, importSetout.ImportTarget, importResult, null);
            }

            // The signature import runs after DoImport, against the same source, so data import
            // precedes signature reading.
            return new AutomaticImportResult(importSource.File, importSetout.ImportTarget, importResult, CheckProtocolSignaturesAgainstTowerSignatures(importSource));
        }

        /// <summary>
        /// Returns the importer's metadata array unchanged; no comparison against other signatures
        /// happens in this method.
        /// </summary>
        private MetaDataData[] CheckProtocolSignaturesAgainstTowerSignatures(ImportSource source)
        {
            var sigSet = SignatureImporter.Import(source);

            return sigSet;
        }
    }

    /// <summary>
    /// Same flow as SignatureImportRunner but never attaches certification metadata, whatever the
    /// outcome.
    /// </summary>
    internal class StandardImportRunner : ImporterBase
    {
        public StandardImportRunner(IDependencyContainer container)
            : base(container)
        {
        }

        public override AutomaticImportResult PerformImport(ImportSetout importSetout, ImportSource importSource)
        {
            if (importSetout == null) throw new ArgumentNullException("importSetout");

            var importResult = DoImport(importSetout, importSource);

            return new AutomaticImportResult(importSource.File, importSetout.ImportTarget, importResult, null);
        }
    }

    internal class ImportConfigProvider2 : IImportConfigProvider
    {
        private readonly AssayProtocolDataHub dataHub;
        private readonly PackageContent package;

        /// <summary>
        /// Only dataHub is checked, so members reading Package (unpacked folder, import configs)
        /// need a non-null package when they are called.
        /// </summary>
        public ImportConfigProvider2(AssayProtocolDataHub dataHub, PackageContent package)
        {
            if (dataHub == null) throw new ArgumentNullException("dataHub");

            this.dataHub = dataHub;
            this.package = package;
        }

        private AssayProtocolDataHub DataHub { get { return dataHub; } }
        private PackageContent Package { get { return package; } }

        public SupportedMeasurements SupportedMeasurements { get { return DataHub.Measurements; } }

        public BaseLayout Layout { get { return DataHub.Layout.CurrentBaseLayout; } }


        public string ProtocolUnPackedFolder { get { return Package.Protocol.UnPackedFolder; } }

        /// <summary>
        /// Permission to import measurements follows the license check for package editing.
        /// </summary>
        public bool IsMeasurementsImportAllowed()
        {
            return DataHub.CheckLicenseAllowsPackageEditing();
        }

        /// <summary>
        /// The configuration is found by target name among the protocol's import file paths.
        /// </summary>
        public NormeRex.Data.Xml.Import GetImportConfigByTargetName(string importTargetName)
        {
            return ImportTargetExtensions.LoadImportConfig(importTargetName, Package.Protocol.ImportFilePaths);
        }
		
		/// <summary>
		/// Iterator method: GetImportTargets runs when enumeration starts and again on each new
		/// enumeration. Flattening is one level deep; for targets [A, C{B1, B2}] it yields A, B1,
		/// B2, and a collection nested inside C would be yielded as a single item.
		/// </summary>
		public IEnumerable<IImportTarget> GetAllImportTargets()
        {
            var assayProtocolDataHub = DataHub;

            foreach (IImportTarget importTarget in assayProtocolDataHub.GetImportTargets())
            {
                IImportTargetCollection target = importTarget as IImportTargetCollection;

                if (target != null)
                {
                    foreach (IImportTarget importTartgetContent in target.Targets)
                    {
                        yield return importTartgetContent;
                    }
                }
                else
                {
                    yield return importTarget;
                }
            }
        }
    }

    internal partial class ImportIntegrityHandler : IAutomaticImportHandler
    {
        private readonly IDependencyContainer container;

        public ImportIntegrityHandler(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        private IDependencyContainer Container { get { return container; } }

        /// <summary>
        /// Each of these properties resolves from the container on every access; nothing is cached
        /// in the handler.
        /// </summary>
        private AnalysisLaunchParameters Parameters { get { return Container.Resolve<AnalysisLaunchParameters>(); } }
        private AssayProtocolDataHub DataHub { get { return Container.Resolve<AssayProtocolDataHub>(); } }
        private NormeRex.PlugIns.Saam.ISaamProvider SaamProvider { get { return Container.Resolve<NormeRex.PlugIns.Saam.ISaamProvider>(); } }
        private NormeRex.PlugIns.Notifications.INotificationService NotificationService { get { return Container.Resolve<NormeRex.PlugIns.Notifications.INotificationService>(); } }
        private NormeRex.Desktop.Security.ISecurityManagerClient SecurityManagerClient { get { return Container.Resolve<NormeRex.Desktop.Security.ISecurityManagerClient>(); } }
        private ImportSummaryNotifier ImportSummaryNotifier { get { return Container.Resolve<ImportSummaryNotifier>(); } }
        private ImportResultSaver ImportResultSaver { get { return Container.Resolve<ImportResultSaver>(); } }
        private NormeRex.PlugIns.Logging.ILog Logger { get { return Container.Resolve<NormeRex.PlugIns.Logging.ILog>(); } }
        private IntegrityValidationErrorMessages IntegrityValidationErrorMessages { get { return Container.Resolve<IntegrityValidationErrorMessages>(); } }

        /// <summary>
        /// False whenever the security manager is disabled; otherwise the answer depends on
        /// permission for ValidateInternalImportIntegrity.
        /// </summary>
        private bool IsIVForInternalImportCommandEnabled
        {
            get
            {
                if (!SecurityManagerClient.IsEnabled)
                {
                    return false;
                }

                return SecurityManagerClient.CanPerformOperation(Operations.ValidateInternalImportIntegrity,
                    false, false);
            }
        }

        /// <summary>
        /// Returns true only when LoadData or LoadWarningData ran. The summary is computed with
        /// null-conditionals, so a null Result gives a null summary and ends at the generic failure
        /// message.
        /// </summary>
        public bool Accept(AutomaticImportResult result)
        {
            var ivSummary = result.Result?.IntegrityValidationResult?.GetIVSummary(IsIVForInternalImportCommandEnabled);

            if (result.Result != null)
            {
                // An integrity error rejects the import even when Result.Success is true, and no
                // data is saved.
                if (ivSummary != null && ivSummary.Type == IntegrityValidationSummaryType.Error)
                {
                    DisplayAndLogFailureMessage(ivSummary.ErrorMessage);
                    return false;
                }

                // A warning on a failed import does not take this branch and falls through to the
                // result-type checks.
                if (ivSummary != null && ivSummary.Type == IntegrityValidationSummaryType.Warning && result.Result.Success)
                {
                    LoadWarningData(result, ivSummary);
                    return true;
                }
                else if (result.Result is SecurityBlockedImportResult)
                {
                    if (Parameters.Calculate)
                    {
                        SkippedForCalc();
                        return false;
                    }
                }
                else if (result.Result is InvalidNumericImportResult)
                {
                    DisplayAndLogFailureMessage(MakeImportWarningText(result));
                    return false;
                }
                else if (result.Result is AmbiguousImportScriptImportResult)
                {
                    DisplayAndLogFailureMessage(MakeImportFailureMessage(result));
                    return false;
                }

                // Reached when there is no integrity issue, or for a blocked result without
                // calculation.
                if (result.Result.Success)
                {
                    LoadData(result);
                    return true;
                }
            }

            // Reached for a null Result, or any unsuccessful result not handled above.
            DisplayAndLogFailureMessage(MakeImportFailureMessage(result));

            return false;
        }

        private RichTextMessage MakeImportFailureMessage(AutomaticImportResult result)
        {
            // The concatenated string converts to RichTextMessage; a null ErrorMessage leaves just
            // the target name and the prefix.
            return result.Target.ImportTargetName + " import operation failed: " + result.Result?.ErrorMessage;
        }

        private string MakeImportWarningText(AutomaticImportResult result)
        {
            // ErrorMessage must be a valid composite format string; {0} receives the target name,
            // and stray braces make string.Format throw FormatException.
            return string.Format(result.Result.ErrorMessage, result.Target.GetDataImportTargetName());
        }

        private void SkippedForCalc()
        {
            // The audit entry, the notification and the logged Saam error all carry the abort, in
            // that order.
            string calculationPreventedText = "Data analysis has been aborted because the measurement import was blocked.";

            SecurityManagerClient.AddAuditTrailEntryOperation("AbortPackageAnalysis", calculationPreventedText);

            NotificationService.Show("Data analysis aborted.", "Import Blocked", NotificationType.Error);

            DisplayAndLogFailureMessage(calculationPreventedText);
        }

        private void LoadData(AutomaticImportResult result)
        {
            // The result is saved before the version settings are pushed and the package-edited
            // event is raised, and the import summary is handled last.
            ImportResultSaver.SaveImportResult(result.Target, result.Result, result.CertificationMeta);

            DataHub.PushCurrentVersionSettings(false, false);
            DataHub.RaisePackageEdited(true, false, true);

            ImportSummaryNotifier.HandleImportSummary(result);
        }

        private void LoadWarningData(AutomaticImportResult result, IIntegrityValidationSummary iVSummary)
        {
            RichTextMessage message = IntegrityValidationErrorMessages.GetMessage(iVSummary.ErrorMessage);

            // With the security manager enabled, the warning is shown as a Saam warning and not
            // logged; otherwise it is logged and shown as an error. Data loads in both cases.
            if (SecurityManagerClient.IsEnabled)
            {
                DisplayIVMessage(message);
            }
            else
            {
                DisplayAndLogFailureMessage(message);
            }
            LoadData(result);
        }

        private void DisplayAndLogFailureMessage(RichTextMessage message)
        {
            // The log receives the message cast to string, while the Saam display uses
            // OriginalString, under a fresh Guid each time.
            Logger.Warn((string)message);
            SaamProvider.Display(Guid.NewGuid(), SaamMessageType.Error, true, false, message.OriginalString);
        }

        private void DisplayIVMessage(RichTextMessage iVMessage)
        {
            SaamProvider.Display(Guid.NewGuid(), SaamMessageType.Warning, true, false, iVMessage.OriginalString);
        }
    }
}
