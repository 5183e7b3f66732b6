/*
 * Gathers import targets, rewrites assay XML with tweak combos, and runs the config reload and
 * save cycles of an assay package. Config edits go through ModifyAndSaveConfig, which changes the
 * in-memory Assay model, serializes it and writes it to the protocol's assay XML file. It then
 * reloads content, layout and XML-source listeners in that order. Save chooses from how the
 * package was opened whether the protocol is saved ahead of results, and each file save is wrapped
 * in pre- and post-save script events. Results saves also pass a signature check and copy the
 * script log, and saves end by re-selecting the current results version and raising change events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ADXml = NormeRex.Data.Xml;

using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Signatures;
using NormeRex.Scripting.Events.EventModelParameters;
using IOFile = System.IO.File;
using Saam = NormeRex.PlugIns.Saam;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {
        public event EventHandler<string> MatrixTransformAnalysisUpdated;

        // NOTE: There are two types of import targets: collections and simple targets.
        // Import targets are processed from a combination of matrix transform analysis and traditional plugin sections.
        public IEnumerable<IImportTarget> GetImportTargets()
        {
            // Each section is flattened here: one that is itself a target gives one entry, a
            // collection gives its Targets, and anything else gives nothing. The result is then
            // unioned with targets built from the transform class names, so duplicates under
            // default equality appear once.
            var result = Sections.SelectMany(
                cfg =>
                {
                    // The target check runs first, so a section that is both a target and a
                    // collection contributes only itself, not its Targets.
                    var target = cfg as IImportTarget;
                    if (target != null)
                    {
                        return new[] { target };
                    }
                    var collection = cfg as IImportTargetCollection;
                    if (collection != null)
                    {
                        return collection.Targets;
                    }
                    return Enumerable.Empty<IImportTarget>();
                }).Union(ImportTargetFactory.CreateImportTargets(GetTransformClassNames()));

            // The query is deferred, so Sections and GetTransformClassNames are read each time the
            // caller enumerates the result, not when this method returns.
            return result;
        }

        public string GetOriginalPackageName()
        {
            return Package.GetOriginalPackageNameNoExt();
        }

        /// <summary>
        /// The XML is passed by ref and is replaced only at the end; both early returns leave the
        /// caller's string exactly as it was.
        /// </summary>
        public void ApplyRunDetailsTweaks(ref string assayXml)
        {
            // Merge and serialize protocol tweaks, if there are any. 
            var tweakCombos = configSections.OfType<TweakComboSection>().SelectMany(tc => tc.Combos).ToList();
            if (!tweakCombos.Any())
            {
                return;
            }

            // Resolve all known sources.
            var tweakSources = GetTweakSources();

            // The Tweak model should include all namespace dependencies across the given pipes.
            ProtocolTweaks tweak = BuildProtocolTweaks(tweakCombos, tweakSources);

            // No need to parse assay xml further if there are no pipes in the tweaks.
            if (tweak.Tweak == null || !tweak.Tweak.Any())
            {
                return;
            }

            assayXml = ResolvedServiceThreeProperty.ApplyTweaks(assayXml, tweak);
        }

        /// <summary>
        /// Namespaces from all combos are grouped by prefix and the first of each group is kept.
        /// For example, if two combos both declare prefix "a" with different URIs, only the earlier
        /// combo's declaration survives. Every combo Id must be a key in tweakSources, or the
        /// dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private ProtocolTweaks BuildProtocolTweaks(IReadOnlyList<TweakComboDetails> tweakCombos, IReadOnlyDictionary<string, string> tweakSources)
        {
            var tweak = new ProtocolTweaks
            {
                Namespaces = new Namespaces
                {
                    Namespace = (
                        from nsd in tweakCombos.SelectMany(tc => tc.Namespaces)
                        group nsd by nsd.Prefix
                        into g
                        select g.FirstOrDefault()
                        )
                    .ToArray()
                },
                // Each combo gives the tweaks of the option its source names.
                Tweak = tweakCombos.SelectMany(tc => tc.Tweaks[tweakSources[tc.Id]]).ToArray()
            };
            return tweak;
        }

        /// <summary>
        /// The file is written before state is marked and config reloaded, so the reload reads the
        /// new XML. With the flag set, notifications are suspended only around the marking and
        /// reload, not around the write.
        /// </summary>
        public void SaveUpdatedConfigFile(string xmlSource, bool suppressUserChangeMarkers = false)
        {
            WriteAssayXmlFile(xmlSource);

            if (suppressUserChangeMarkers)
            {
                State.SuspendNotifications();
            }

            State.MarkChanged(false, true, true);

            ReloadConfig(UpdateReason.DataChanged);

            if (suppressUserChangeMarkers)
            {
                State.ResumeNotifications();
            }
        }

        private void SaveAssayModel(ADXml.assay assay)
        {
            // The whole model is serialized and handed to SaveUpdatedConfigFile, so the write,
            // change marking and reload happen on every call.
            var serializedAssay = ModelSerializer.SerializeToString(assay);
            SaveUpdatedConfigFile(serializedAssay);
        }

        public void ModifyAndSaveConfig(Action<ADXml.assay> modifier)
        {
            if (modifier == null)
            {
                throw new ArgumentNullException(nameof(modifier));
            }

            // The modifier changes the live Assay object before saving. Exceptions from the
            // modifier, serialization, write or reload are logged and swallowed, so the caller
            // gets no failure signal, and the file may already be written when a later step fails.
            try
            {
                modifier(Assay);
                SaveAssayModel(Assay);
            }
            catch (Exception ex)
            {
                Log.Error("ModifyAndSaveConfig method failed.", ex);
            }
        }

        public void ModifyAndSaveConfig(Action<ADXml.MatrixTransformAnalysis> modifier)
        {
            if (modifier == null)
            {
                throw new ArgumentNullException(nameof(modifier));
            }

            try
            {
                // The MTA modifier is wrapped as an assay modifier: the MTA configuration is
                // extracted, handed to the caller, and written back onto the assay. The other
                // overload then serializes and saves the result.
                ModifyAndSaveConfig(a =>
                {
                    var mta = ADXml.AssayExtensions.GetMTAConfiguration(a);
                    modifier(mta);
                    ADXml.AssayExtensions.SetMTAConfiguration(a, mta);
                });
            }
            catch (Exception ex)
            {
                Log.Error("ModifyAndSaveConfig method failed.", ex);
            }
        }

        private void WriteAssayXmlFile(string config)
        {
            File.WriteAllText(Package.Protocol.AssayXmlFilePath, config);
        }

        /// <summary>
        /// A VersionChanged reason reloads content from the protocol; every other reason
        /// reconfigures it against AppVersion. Afterwards, the layout applies the resulting
        /// Parameters.
        /// </summary>
        public void ReloadConfig(UpdateReason updateReason = UpdateReason.DataChanged)
        {
            if (updateReason == UpdateReason.VersionChanged)
            {
                AssayContent.LoadFromProtocol();
            }
            else
            {
                AssayContent.Configure(AppVersion);
            }
            layout.ApplyConfiguration(Parameters);
            // The XML source's listeners are told last, after the layout has applied the new
            // parameters.
            RaiseXmlSourceUpdateRequired(updateReason);
        }

        /// <summary>
        /// Returns 0 when the package has no results. Version numbers are treated as 1-based
        /// elsewhere, so 0 never matches a real version.
        /// </summary>
        public int GetLatestResultsVersionIndex() => Package.Results?.Latest.Version ?? 0;

        public int GetCurrentResultsVersionIndex() => CurrentResultsVersion?.Version ?? 0;

        /// <summary>
        /// This handler is one-shot: it removes the example-data notification and unsubscribes
        /// itself, so only the first plate-data change after subscription reaches it.
        /// </summary>
        private void ReleaseExampleMeasurementHandler(object sender, PlateAllChangeEventArgs e)
        {
            SaamProvider.Remove(NormeRex.PlugIns.Saam.KnownNotifications.ExampleMeasurementDataUsed);
            layout.PlateDataContainerChanged -= ReleaseExampleMeasurementHandler;
        }

        /// <summary>
        /// Protocol-specific changes are cleared after the package save and before the Saved event,
        /// so Saved scripts see the cleared state.
        /// </summary>
        private void SaveProtocolFile(string protocolFilePath)
        {
            RaiseSaveScriptEvent(EventType.PreSave, protocolFilePath);
            Package.SaveAssayProtocolTo(protocolFilePath);
            State.ClearProtocolSpecificChanges();
            RaiseSaveScriptEvent(EventType.Saved, protocolFilePath);
        }

        /// <summary>
        /// Returns false without copying when the source is missing or both paths are equal,
        /// compared case-insensitively. Copy failures are logged and also yield false, so true
        /// means a copy actually happened.
        /// </summary>
        private bool CopyFileIfDifferent(string scriptLogFilePath, string updatedScriptsLogFilePath)
        {
            if (!ProtectedFileOperations.Execute<bool>(IOFile.Exists, scriptLogFilePath) || string.Equals(scriptLogFilePath, updatedScriptsLogFilePath,
                                    StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                ProtectedFileOperations.Execute<string>(IOFile.Copy, scriptLogFilePath, updatedScriptsLogFilePath);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                return false;
            }
        }

        private void RaiseSaveScriptEvent(EventType eventType, string saveFilePath)
        {
            // A null executor means nothing is run for this event type. Any results from the run
            // are not used.
            var executor = EventScripting.PrepareExecutor<SaveEventParameters>(eventType);
            if (executor is null)
            {
                return;
            }

            executor.Parameters.SaveFilePath = saveFilePath;
            var results = executor.Execute(eventType);
        }

        public void NotifyResultsFailedToSave()
        {
            Notify("Failed to save assay results. Please see details in a log file.",
                "Results NOT Saved",
                NotificationType.Error);
        }

        private void NotifyProtocolSaveDenied()
        {
            Notify("You do not have permission to save changes to the protocol.", "Protocol NOT Saved",
                NotificationType.Error);
        }

        private void NotifyResultsSaved(string saveFilePath, bool suppressNotifications = false)
        {
            if (!suppressNotifications)
            {
                Notify($"{Path.GetFileName(saveFilePath)} saved.", "Results Saved");
            }
        }

        private void NotifyProtocolSaved(string saveFilePath, bool suppressNotifications = false)
        {
            if (!suppressNotifications)
            {
                Notify($"{Path.GetFileName(saveFilePath)} saved.", "Protocol Saved");
            }
        }

        /// <summary>
        /// Version settings are pushed and audited before any file is written. The protocol is
        /// saved only for packages opened as a protocol, and only then does
        /// forceSaveChangesToProtocol matter. Results are attempted in both branches.
        /// </summary>
        public void Save(bool forceSaveChangesToProtocol = false)
        {
            var versionSettingsWasPushed = PushCurrentVersionSettings(true, false);
            ProtocolOperations.CompareAndAudit();

            if (this.Package.IsOpenedAsProtocol)
            {
                SaveProtocolIfAllowed(forceSaveChangesToProtocol);
                SaveResultsIfAuthorized();
            }
            else
            {
                this.SaveResultsIfAuthorized();
            }

            UpdateCurrentResultsVersion();
            RaiseResultsVersionChanged();
            this.State.RaiseStateChanged();
        }

        private void UpdateCurrentResultsVersion()
        {
            // Version numbers are 1-based here, so version 3 maps to element 2. With no current
            // version the index is -1, ElementAtOrDefault returns null, and Latest is used
            // instead.
            var currentResultVersionIndex = GetCurrentResultsVersionIndex() - 1;
            CurrentResultsVersion = Package.Results?.Versions.ElementAtOrDefault(currentResultVersionIndex)
                                    ?? Package.Results?.Latest;
        }

        private void SaveResultsIfAuthorized()
        {
            // Only save results if results are present.
            if (!CanSaveResults())
            {
                return;
            }

            // The default path is used, notifications are not suppressed, and the script log is
            // kept rather than deleted.
            if (SaveResultsToDefaultPath(false, false, out var savedToPath))
            {
                NotifyResultsSaved(savedToPath);
                return;
            }

            this.NotifyResultsFailedToSave();
        }

        private bool CanSaveResults()
        {
            if (HasResultsVersions())
            {
                return SecurityManager.CanPerformOperation(Operations.SaveResults, false, false);
            }

            return false;
        }

        private bool HasResultsVersions()
        {
            // Comparing to true turns a null Results or Versions into false.
            return Package.Results?.Versions?.Any() == true;
        }

        private void SaveProtocolIfAllowed(bool forceSaveChanges)
        {
            var saveProtocol = SaveChangesToProtocol || forceSaveChanges;
            if (!saveProtocol)
            {
                return;
            }

            // An allowed save overwrites the original protocol path; a denied one only notifies,
            // and results are still saved by the caller afterwards.
            if (SecurityManager.CanPerformOperation(Operations.SaveProtocol, true, false))
            {
                var protocolFilePath = Package.OriginalProtocolPath;
                SaveProtocolFile(protocolFilePath);
                NotifyProtocolSaved(protocolFilePath);
                return;
            }

            NotifyProtocolSaveDenied();
        }

        private bool HasMtaElectronicSignatures()
        {
            // The config XML is parsed again on every call.
            return GetIsMtaWithElectronicSignaturesReportItem(AssayXmlDocument.LoadAssayXml(this.ConfigXml));
        }

        // Checks if the /assay/PlugIn/mta:MatrixTransformAnalysis/Report section
        // contains the /assay/PlugIn/mta:MatrixTransformAnalysis/Report/mta:ElectronicSignature section
        public bool GetIsMtaWithElectronicSignaturesReportItem(AssayXmlDocument doc)
        {
            // The XPath query is skipped entirely when the plugin is not MTA.
            if (!GetIsPluginMTA())
            {
                return false;
            }
           
            const string electronicSignatureSectionPath = "/assay/PlugIn/mta:MatrixTransformAnalysis/mta:Report/mta:ElectronicSignature";
            // The mta prefix in the path resolves through the document's namespace manager, so
            // that prefix must be registered there.
            var electronicSignatureNodeList = doc.SelectNodes(electronicSignatureSectionPath, doc.NamespaceManager);

            if (electronicSignatureNodeList == null)
            {
                return false;
            }
            return electronicSignatureNodeList.Count > 0; 
        }

        private bool SaveResultsToDefaultPath(bool suppressNotifications, bool removeScriptLog, out string savedToPath)
        {
            savedToPath = Package.GetResultsFilePath(true);

            return SaveResultsToFile(savedToPath, suppressNotifications, removeScriptLog);
        }

        public bool SaveResultsAs(string targetFilePath, bool suppressNotifications)
        {
            if (Package.Results is null)
            {
                return false;
            }

            // The current version's file name is captured before saving. After the save, the
            // version is looked up again by that name rather than by keeping the old object, and
            // Latest is used if no match is found.
            var versionName = GetResultsVersionFileName(CurrentResultsVersion);

            // This records a SaveResultsAs audit entry; SaveResultsToFile adds a separate
            // SaveResults entry if it gets past the signature check.
            SecurityManager.AddAuditTrailEntryOperation(Operations.SaveResultsAs);

            var versionSettingsWasPushed = PushCurrentVersionSettings(true, false);

            if (!SaveResultsToFile(targetFilePath, suppressNotifications, false))
            {
                return false;
            }

            CurrentResultsVersion = (versionName != null
                                        ? Package.Results.Versions.FirstOrDefault(r => GetResultsVersionFileName(r) == versionName)
                                        : null)
                                    ?? Package.Results.Latest;

            RaiseResultsVersionChanged();
            State.RaiseStateChanged();
            return true;
        }

        /// <summary>
        /// The steps run in this order: signature check, storing the signature report for export,
        /// auditing, PreSaveImported, package save, script log handling, and SavedImported. A
        /// failed signature check stops everything before any audit or write.
        /// </summary>
        private bool SaveResultsToFile(string savePath,
            bool suppressNotifications,
            bool removeScriptLog)
        {
            if (!ValidateResultsSignature(savePath, suppressNotifications, out var signatureReport))
            {
                return false;
            }

            SaveSignatureReportForNextExportOperation(savePath, signatureReport);

            SecurityManager.AddAuditTrailEntryOperation(Operations.SaveResults);

            RaiseSaveScriptEvent(EventType.PreSaveImported, savePath);
            // The name is taken from OriginalResultsPath before the package is saved, so the
            // script log name follows the results file as it was before this save.
            var assayResultsFilename = Path.GetFileName(Package.OriginalResultsPath);
            Package.SaveAssayResultsTo(savePath);

            // Saving Script Log Template
            RecordResultsSaveLog(removeScriptLog, assayResultsFilename);

            RaiseSaveScriptEvent(EventType.SavedImported, savePath);
            return true;
        }

        private bool ValidateResultsSignature(string savePath, bool suppressNotifications,
            out ISignatureReport signatureReport)
        {
            // The target file's read-only state is passed to the signature resolution for the
            // Export operation.
            var isFileReadOnly = ProtectedFileOperations.Execute<bool>(IsFileReadOnly, savePath);
            signatureReport = ElectronicSignatures.ResolveResultsAuthorshipPermission(
                    Package.GetResultsSignaturesPath(),
                    AuthoredOperation.Export, isFileReadOnly,
                    suppressNotifications);

            if (!signatureReport.IsSigned)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When removing, the log is copied to the shared log file and the source is then deleted.
        /// Otherwise it is only copied.
        /// </summary>
        private void RecordResultsSaveLog(bool removeScriptLog, string assayResultsFilename)
        {
            if (removeScriptLog)
            {
                DeleteScriptLog();
                return;
            }

            CopyScriptLog(assayResultsFilename);
        }

        /// <summary>
        /// The source log is named after the original package name, and it is deleted only if the
        /// copy succeeded. Unlike copy failures, a failed delete is logged and rethrown.
        /// </summary>
        private void DeleteScriptLog()
        {
            // Save script log file
            var scriptLogPath = Path.Combine(AssayData.ScriptsLogsFolderPath,
                $"{Package.GetOriginalPackageName()}.script.log");
            if (!CopyFileIfDifferent(scriptLogPath, ScriptFolderData.ScriptLogsFile))
            {
                return;
            }

            try
            {
                ProtectedFileOperations.Execute(File.Delete, scriptLogPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// The log name appends ".script.log" to the results file name, so "run1.xml" maps to
        /// "run1.xml.script.log". Whether the copy happened is not used.
        /// </summary>
        private void CopyScriptLog(string updatedAssayResultsFilename)
        {
            // Save script log file
            var scriptLogPath = Path.Combine(AssayData.ScriptsLogsFolderPath,
                $"{updatedAssayResultsFilename}.script.log");

            var scriptLogCopied = CopyFileIfDifferent(scriptLogPath, ScriptFolderData.ScriptLogsFile);
        }

        /// <summary>
        /// Runs the full protocol save with script events and change clearing, but returns only the
        /// file name; for "dir/assay.zip" it returns "assay.zip".
        /// </summary>
        public string SaveProtocolAs(string targetFilePath)
        {
            SecurityManager.AddAuditTrailEntryOperation(Operations.SaveProtocolAs);

            var protocolFilePath = targetFilePath;
            var targetFile = Path.GetFileName(protocolFilePath);
            SaveProtocolFile(protocolFilePath);
            return targetFile;
        }

        /// <summary>
        /// Records the same SaveProtocolAs audit entry but calls the package's export instead of
        /// its save. No script events are raised and protocol changes are not cleared.
        /// </summary>
        public string ExportProtocolTo(string targetFilePath)
        {
            SecurityManager.AddAuditTrailEntryOperation(Operations.SaveProtocolAs);

            var protocolFilePath = targetFilePath;
            var targetFile = Path.GetFileName(protocolFilePath);
            Package.ExportAssayProtocolTo(protocolFilePath);
            return targetFile;
        }
    }
}
