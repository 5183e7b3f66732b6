/*
 * Covers several hub tasks: license checks for package editing, the report template's temporary
 * copy, saving protocol content and version settings, checking protocol versions, and disposal.
 * The template flow shares a single templateWatcher. StartTemplateWatcher creates it and
 * subscribes OnTemplateChanged, which restarts delayEngine. The update and reset paths stop
 * watching before the package rewrites the temporary file. Failures are reported through
 * SaamProvider notices keyed by KnownNotifications, and each notice is removed when the problem
 * clears. Run details are saved from a prepared copy, with sample IDs and flags cleared, never
 * from RunDetails as passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Persistence.Helpers;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations,
        IAssayContent, IMeasurementsOperations, IDisposable
    {
        /// <summary>
        /// The plugin class decides which license checks apply. PLA with quant needs only
        /// AdvancedAnalysis. Matrix transform checks multiplex, rack and Pro in that order. Any
        /// other plugin class is allowed. For example, a matrix transform using plex containers
        /// without the Multiplex feature returns false before rack or Pro are checked.
        /// </summary>
        public bool CheckLicenseAllowsPackageEditing()
        {
            // Upper-casing makes the comparisons below ignore case, so
            // "NormeRex.AnalysisPlugins.PLA.PlaWithQuant" also matches.
            var pa = Parameters.PluginClass.ToUpperInvariant();

            if (pa == "NORMEREX.ANALYSISPLUGINS.PLA.PLAWITHQUANT")
            {
                return LicenseValidator.HasFeature(Features.AdvancedAnalysis);
            }

            if (pa == "NORMEREX.ANALYSISPLUGINS.MATRIXTRANSFORM.MATRIXTRANSFORM")
            {
                if (Measurements.UsePlexContainers && !LicenseValidator.HasFeature(Features.Multiplex))
                {
                    return false;
                }

                if (Measurements.IsRack && !LicenseValidator.HasFeature(Features.RackLayouts))
                {
                    return false;
                }

                // If the parameters do not require Pro, the license is not consulted. Otherwise
                // the Pro feature decides the result.
                return !Parameters.RequiesPro || LicenseValidator.HasFeature(Features.Pro);
            }

            return true;
        }

        /// <summary>
        /// Sets up a watcher for the template path.
        /// </summary>
        public void StartTemplateWatcher()
        {
            var templateDirectory = Path.GetDirectoryName(Package.ReportTemplateDocxTemporaryPath);

            // Returns when the temporary path has no directory part or a watcher already exists,
            // so repeated calls never attach a second Changed handler.
            if (string.IsNullOrEmpty(templateDirectory) || templateWatcher != null)
            {
                return;
            }

            // The directory is created first so the watcher is always given a path that exists.
            if (!Directory.Exists(templateDirectory))
            {
                Directory.CreateDirectory(templateDirectory);
            }

            // The watcher is given the directory and the file name Template.docx.
            templateWatcher = new TemplateWatcher(templateDirectory, "Template.docx");

            templateWatcher.Changed += OnTemplateChanged;
        }

        private void OnTemplateChanged(object source, EventArgs eventArgs)
        {
            // Every change event restarts the same delay with a null argument, so a burst of
            // events restarts one pending delay instead of each event acting directly.
            delayEngine.Restart(null);
        }

        private void FinishTemplateEdit(object o)
        {
            // Marks changes before the package writes the current version folder. The local
            // template copy is then reinitialised, and the being-edited notice is removed last.
            State.MarkChanged(false, true, true);
            Package.UpdateCurrentVersionFolder(RunDetails, true, true);
            InitializeCopyOfReportTemplate();
            SaamProvider.Remove(KnownNotifications.TemplateIsBeingEdited);
        }


        public bool PushCurrentVersionSettings(bool updateNUV = false, bool force = false)
        {
            // Any earlier locked-folder notice is cleared first, so the notice shows again only if
            // this attempt fails.
            SaamProvider.Remove(KnownNotifications.TemporaryFolderLocked);

            if (Package.Protocol == null)
            {
                return false;
            }

            try
            {
                PersistVersionSettings(updateNUV, force);
                return true;
            }
            catch (Exception exc)
            {
                Log.Error("Failed to PersistVersionSettings.", exc);
                DisplayTempFolderIssueSaam();
                return false;
            }
        }

        private void SaveRunDetailsToProtocol()
        {
            // Run details go into the protocol under this fixed name, added or replacing the
            // earlier entry.
            var updatedFilePath = "default.assayRunDetails.xml";
            // Serializes the copy returned by CreateRunDetailsCopy, which has had its sample IDs
            // and user flags adjusted.
            var xml = ModelSerializer.SerializeToString(CreateRunDetailsCopy(RunDetails));
            Package.AddOrUpdateProtocolContent(updatedFilePath, xml);
        }

        private void UpgradeAssayContentIfNeeded()
        {
            // A protocol from a newer version is left as it is. Otherwise assay content is saved
            // as the running app's version.
            if (!IsProtocolVersionSupported())
            {
                return;
            }

            AssayContent.SaveAsVersion(AppVersion);
        }

        public void UpdateProtocolOverview(string name, string[] description)
        {
            ModifyAndSaveConfig(a =>
            {
                a.name = name;
                a.description = description;
            });

            // The description lines are joined with spaces. For example, name "A" with description
            // ["x","y"] records "Name: A; Description: x y".
            SecurityManager.AddAuditTrailEntryOperation(Operations.EditOverview,
                "Name: " + name + "; Description: " + string.Join(" ", description) + "");
        }

        public void UpdateProtocolResources(IEnumerable<ResourceReferencesReference> resourceReferencesProtocol)
        {
            ModifyAndSaveConfig(a =>
            {
                // Keeps only references with both text and link. A reference with text but an
                // empty link is dropped from the saved config.
                a.ResourceReferences = resourceReferencesProtocol.Where(r => !string.IsNullOrEmpty(r.Text) && !string.IsNullOrEmpty(r.Link)).ToArray();
            });

            SecurityManager.AddAuditTrailEntryOperation(Operations.EditReferences);
        }



        /// <summary>
        /// Returns true for supported versions. Otherwise it logs, shows one notice and returns
        /// false. With showStartupWarningOnly it only warns. Without it, it also notifies the user
        /// and reports an error saying the file was not saved.
        /// </summary>
        public bool ValidateProtocolVersion(bool showStartupWarningOnly = false)
        {


            Log.Debug("Validating protocol version support.");

            if (IsProtocolVersionSupported())
            {
                return true;
            }

            var pVersion = Parameters.Version;

            // The "Save operation cancelled." suffix is logged only when this is a save check, not
            // the startup warning.
            Log.Warn(
                $"Protocol version validation failed. Protocol version: {pVersion}; App version: {AppVersion}.{(!showStartupWarningOnly ? " Save operation cancelled." : "")}");

            // The old notice is removed before a new one is displayed, so at most one version
            // notice, warning or error, is shown.
            SaamProvider.Remove(KnownNotifications.ProtocolCreatedInNewerVersion);

            if (showStartupWarningOnly)
            {
                SaamProvider.Display(KnownNotifications.ProtocolCreatedInNewerVersion, SaamMessageType.Warning, true, false, message:
                    $"This file was created with a newer version of NormeRex Desktop (v{pVersion}). The current installation is v{AppVersion}. " +
                    "Please upgrade to the newest version of the software to safely work with this file.");
            }
            else
            {
                Notify("Incorrect version installed.", "File Not Saved", NotificationType.Warning);

                SaamProvider.Display(KnownNotifications.ProtocolCreatedInNewerVersion, SaamMessageType.Error, true, false, message:
                    "This file cannot be saved because it was created with a newer version of the software than the currently installed version. " +
                    "Please upgrade to the newest version of the software to safely work with this file."
                );
            }

            return false;
        }

        /// <summary>
        /// Equal versions count as supported. For example, protocol 3.2 with app 3.2 passes, and
        /// protocol 3.3 with app 3.2 fails.
        /// </summary>
        private bool IsProtocolVersionSupported() => Parameters.Version <= AppVersion;

        private AssayRunDetails CreateRunDetailsCopy(AssayRunDetails runDetails)
        {
            // Both adjustments below act on rd, the value CreateCopy returns, which is then
            // serialized.
            var rd = runDetails.CreateCopy();
            ApplySampleIdsToProtocol(rd);
            ApplyUserDataFlags(rd);
            return rd;
        }

        private void ApplyUserDataFlags(AssayRunDetails rd)
        {
            // Clears both flag collections so the saved protocol carries no user flagging.
            rd.Assay.UserData.Flagged = null;
            rd.Assay.UserData.FlaggedPoints = null;
        }

        private void ApplySampleIdsToProtocol(AssayRunDetails rd)
        {
            // Remove the SampleIDs only when saving, and only if the individual setting is set to not persist sample IDs, and only if it is a protocol (not a data page).
            if (LocalSettings.SaveSampleIDsToProtocol || !Package.IsOpenedAsProtocol)
            {
                return;
            }

            // Searches parameters across all transform parameter sections and takes the first one
            // whose id is SampleIds. If none exists, nothing is cleared.
            var t = configSections.OfType<ITransformParameterSection>().SelectMany(s => s.GetParameters())
                .FirstOrDefault(h => h.Id == KnownTableParameters.SampleIds);

            if (t == null)
            {
                return;
            }

            // Writes an empty string as the table data, removing the sample IDs from the saved
            // copy.
            SetTableData(rd, t, "");
        }

        public void DisplayTempFolderIssueSaam()
        {
            // Only the last segment of the sandbox root path is shown as the ID in the message.
            var sandboxPath = Path.GetFileName(Container.Resolve<NormeRex.PlugIns.IO.ISandbox>().Root);
            SaamProvider.Display(KnownNotifications.TemporaryFolderLocked, SaamMessageType.Warning, true, false, message:
                $"Unable to write data to a temporary file (ID = {sandboxPath}). The directory was locked by another process. " +
                "Please check other running processes and try again.");
        }

        public ClassName[] GetTransformClassNames()
        {
            // Root is null-checked below, so a document without a root yields an empty array.
            var d = XDocument.Parse(ConfigXml).Root;

            // The mta prefix is resolved through the namespace manager built from the default
            // matrix transform namespaces.
            var il = d?.XPathEvaluate("PlugIn/mta:MatrixTransformAnalysis/mta:Transforms/mta:Transform",
                 MTAHelper.GetNamespaceManager(null,
                    MTAHelper.DefaultMatrixTransformAnalysisNamespaces, false))
                as IEnumerable<object>;

            // Returns an empty array when the config has no root or no matching transforms; each
            // transform's ClassName attribute is read as the model's ClassName.
            return il?.OfType<XElement>().Select(x => (ClassName)Enum.Parse(typeof(ClassName), x.Attribute("ClassName")?.Value)).ToArray() ?? new ClassName[]{};
        }

        /// <summary>
        /// A null new version fails with a warning. Only a successful switch updates
        /// CurrentResultsVersion and persists settings. A failed switch leaves the current version
        /// as it was.
        /// </summary>
        public bool UpdateCurrentVersion(IAssayPackageResultsVersion newVersion, IAssayPackageResultsVersion currentVersion)
        {
            if (newVersion == null)
            {
                Log.Warn("No results version to perform version change.");

                return false;
            }

            var switcher = new VersionSwitcher(Container, newVersion, currentVersion);

            var success = switcher.ApplyVersion();

            if (success)
            {
                CurrentResultsVersion = newVersion;
                PersistVersionSettings();
            }

            return success;
        }

        #region Methods related to Report Template

        public void DeleteReportTemplateTemporaryFile(bool suppressInformationSaam = false)
        {
            // Changes are marked whether or not the temporary file can be updated.
            State.MarkChanged(false, true, true);
            if (Package.TryUpdateReportTemplateTemporaryFile())
            {
                // Only the successful path resets the PDF engine. On failure, the notice link
                // offers a confirmed reset, which resets the engine only if it succeeds.
                ResetPdfReportingEngine(); // Reset PDF engine upon template modification/deletion

                // The opened notice appears only if the caller did not suppress it,
                // TemplateOpenChecker is not suppressed, and the template was opened.
                if (!suppressInformationSaam && !TemplateOpenChecker.IsSuppressed() && TemplateOpened)
                {
                    ShowTemplateOpenedNotice();
                }
            }
            else
            {
                ShowTemplateLockedNotice(ResetTemplateIfConfirmed);
            }
        }

        public void UpdateReportTemplateTemporaryFile(bool suppressInformationSaam = false, bool silent = false)
        {
            // Silent callers update the file without marking the hub as changed.
            if (!silent)
            {
                State.MarkChanged(false, true, true);
            }
            // Watching stops before the temporary file is rewritten and is not restarted by this
            // method.
            templateWatcher?.StopWatching();
            if (Package.TryUpdateReportTemplateTemporaryFile())
            {
                if (!suppressInformationSaam && !TemplateOpenChecker.IsSuppressed() && TemplateOpened)
                {
                    ShowTemplateOpenedNotice();
                }
            }
            else
            {
                // Unlike the delete path, the link here resets silently with the watcher stopped
                // and does not reset the PDF engine.
                ShowTemplateLockedNotice(ResetTemplateSilently);
            }
        }

        private void ShowTemplateOpenedNotice()
        {
            SaamProvider.Display(KnownNotifications.ReportTemplateUpdated, SaamMessageType.Information, true, true, message:
                "If the Template is open in another application it may not refer to the latest version. Please close the application editing the Template and press Edit again if necessary.");
        }

        private void ResetTemplateIfConfirmed()
        {
            if (TryResetReportTemplate(false))
            {
                ResetPdfReportingEngine(); // Reset PDF engine upon template reset
            }
        }

        /// <summary>
        /// On failure, a modal message is shown and both notices stay. On success, the being-edited
        /// notice and the whole ResetReportTemplate group are removed.
        /// </summary>
        private bool TryResetReportTemplate(bool withWatcherStop = false)
        {
            if (withWatcherStop)
            {
                templateWatcher?.StopWatching();
            }
            if (!Package.TryUpdateReportTemplateTemporaryFile())
            {
                var msb = MessageBoxManager.Show(
                    "The Template file is still open in another application and cannot be changed. Please close the application editing the Template file and try to Reset Template again.",
                    title: "NormeRex Analysis",
                    icon: MessageBoxImage.Warning);
                return false;
            }
            SaamProvider.Remove(KnownNotifications.TemplateIsBeingEdited);
            SaamProvider.RemoveGroup("ResetReportTemplate");

            return true;
        }

        private void ShowTemplateLockedNotice(Action callback)
        {
            // The notice is not dismissable by the first flag. The <a> text is the link, and
            // clicking it runs the callback while ignoring the link value.
            SaamProvider.Display(KnownNotifications.ReportTemplateLocked, SaamMessageType.Warning, false, false,
                "The Template file is open in another application and cannot be changed. Please close the application editing the Template file and then <a>Reset Template</a>. (Otherwise the template being edited will be applied.)",
                new[] {new LinkAction(link => callback())});
        }

        private void ResetTemplateSilently()
        {
            TryResetReportTemplate(true);
        }

        #endregion

        public void ResetPdfReportingEngine()
        {
            // Setting the Specified flag with the Default value records the engine explicitly
            // before the assay model is saved.
            Assay.pdfReportingEngineSpecified = true;
            Assay.pdfReportingEngine = assayPdfReportingEngine.Default;
            SaveAssayModel(Assay);
        }

        public void OpenResultsNamingEditor()
        {
            // The audit entry is recorded before the dialog opens, even if the user then cancels.
            SecurityManager.AddAuditTrailEntryOperation(Operations.EditResultsNaming);
            // A child container gives the dialog its own ExportWizardContext singleton, which is
            // released with the scope when the dialog closes.
            using (var currentScope = Container.CreateChildContainer())
            {
                currentScope.RegisterSingleton<ExportWizardContext>();
                var editor = currentScope.Resolve<ResultsNamingWindow>();
                editor.DataContext = currentScope.Resolve<PackageNamingViewModel>();
                editor.ShowDialog();
            }
        }

        public void Dispose()
        {
            // The disposed flag makes repeated Dispose calls do nothing.
            if (!disposed)
            {
                GC.SuppressFinalize(this);
                ReleaseResources();
                disposed = true;
            }
        }

        private void ReleaseResources()
        {
            // The watcher is released before the package, and either may be null.
            templateWatcher?.Dispose();
            Package?.Dispose();
        }

        private void RaiseMessage(string message)
        {
            errorRaised?.Invoke(this, message);
        }

        private void OnResultsNamingRequested(string link)
        {
            OpenResultsNamingEditor();
        }

        private void RaiseChanged()
        {
            changedCallback?.Invoke();
        }

        private void RaiseClosed()
        {
            closedCallback?.Invoke();
        }

        private void ResetCurrentResultsVersion()
        {
            CurrentResultsVersion = null;
        }

        internal static string GetResultsVersionFileName(IAssayPackageResultsVersion version)
        {
            // A null version gives a null path, and Path.GetFileName returns null for it.
            return Path.GetFileName(version?.Path);
        }

        private bool IsFileReadOnly(string path)
        {
            // A missing file counts as not read-only.
            if (File.Exists(path))
            {
                return FileStorage.IsReadOnly(path);
            }

            return false;
        }

        /// <summary>
        /// Pairs an XObject with whether it came from an XPath lookup. Instances come only from the
        /// two factories, and Empty carries a null node and false.
        /// </summary>
        private class NodeReference
        {
            private readonly bool isXPath;
            private readonly XObject node;

            private NodeReference(bool isXPath, XObject node)
            {
                this.isXPath = isXPath;
                this.node = node;
            }

            public bool IsXPath => isXPath;

            public XObject Node => node;

            public static NodeReference Empty => new NodeReference(false, null);

            public static NodeReference FromXPath(XObject node) => new NodeReference(true, node);
        }

        internal partial class HubState
        {
            /// <summary>
            /// These flags have private setters, so only HubState's own code changes them.
            /// </summary>
            private bool isInitialized;
            private bool hasChanges;
            private bool hasUnsavedChanges;
            private bool hasProtocolSpecificUnsavedChanges;
            private bool hasCalculableChanges;
            private bool canCalculate;
            /// <summary>
            /// Backing delegate for the Changed event, whose add and remove combine handlers into
            /// this one field.
            /// </summary>
            private Action changedHandlers;

            public bool HasChanges
            {
                get { return hasChanges; }
                private set { hasChanges = value; }
            }

            public bool HasUnsavedChanges
            {
                get { return hasUnsavedChanges; }
                private set { hasUnsavedChanges = value; }
            }

            public bool HasProtocolSpecificUnsavedChanges
            {
                get { return hasProtocolSpecificUnsavedChanges; }
                private set { hasProtocolSpecificUnsavedChanges = value; }
            }

            public bool HasCalculableChanges
            {
                get { return hasCalculableChanges; }
                private set { hasCalculableChanges = value; }
            }

            public bool CanCalculate
            {
                get { return canCalculate; }
                private set { canCalculate = value; }
            }

            public event Action Changed
            {
                add { changedHandlers += value; }
                remove { changedHandlers -= value; }
            }
        }
    }
}
