/*
 * Runs an assay calculation from start to finish: permission and data checks, the analysis,
 * storing the report as a results version, script events, quality control and finalization.
 * Calculate and CalculateAsync both go through CalculateWithProgressAsync, which refuses to start
 * while another run is in progress and clears that flag when the run ends. RunCalculationFlowAsync
 * runs PrepareCalculation on the caller's thread. It then runs PerformCalculation either inline or
 * on a thread-pool worker while a progress notification is shown. A failed step makes the run
 * return false, and some failures also discard the results package and show a warning. Services
 * are resolved from the container on each property access, except the package content and assay
 * config loader, which are resolved once in the constructor.
 */
namespace ImportWizard
{
    using NormeRex;
    using NormeRex.Common.Desktop;
    using NormeRex.Data.Roslyn;
    using NormeRex.Desktop.Analysis;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.Packages;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Signatures;
    using NormeRex.Scripting.Events;
    using NormeRex.Scripting.Events.EventModelParameters;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NormeRex.PlugIns.Interfaces;
    using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

    internal partial class CalculationRunner
    {
        /// <summary>
        /// Kept so services can be resolved each time a property reads them, rather than stored at
        /// construction.
        /// </summary>
        private readonly IDependencyContainer dependencyContainer;

        private readonly PackageContent packageContent;
        private readonly AssayConfigLoader assayContent;
        /// <summary>
        /// Marks a run as in progress. It starts unset and is only checked through IsSet, never
        /// waited on.
        /// </summary>
        private readonly ManualResetEventSlim calculationInProgress = new ManualResetEventSlim(initialState: false);

        public CalculationRunner(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            dependencyContainer = container;

            // Resolved once, so Settings and AssayContent refer to the same instances for the
            // lifetime of this runner.
            packageContent = Container.Resolve<PackageContent>();
            assayContent = Container.Resolve<AssayConfigLoader>();
        }

        private IDependencyContainer Container => dependencyContainer;

        private NormeRex.PlugIns.Logging.ILog Log => Container.Resolve<NormeRex.PlugIns.Logging.ILog>();

        private PerformanceReporter Performance => Container.Resolve<PerformanceReporter>();

        private IProgressNotification ProgressNotification => Container.Resolve<IProgressNotification>();

        private ConfigurationAuditor Auditor => Container.Resolve<ConfigurationAuditor>();

        private INotificationService NotificationService => Container.Resolve<INotificationService>();

        private PackageContent Settings => packageContent;

        /// <summary>
        /// True when Results is the same value as AssayPackageResultsHolder.Value. It only chooses
        /// between "protocol" and "results" wording in the locked message.
        /// </summary>
        private bool IsProtocolOnly => Settings.Results == AssayPackageResultsHolder.Value;

        private AssayConfigLoader AssayContent => assayContent;

        private ISecurityManagerClient SecurityManager => Container.Resolve<ISecurityManagerClient>();

        private IElectronicSignatures ElectronicSignatures => Container.Resolve<IElectronicSignatures>();

        private IProtocolOperationsPermissions OperationsPermissions => Container.Resolve<IProtocolOperationsPermissions>();

        private EventScriptingManager ScriptingManager => Container.Resolve<EventScriptingManager>();

        private ISaamProvider SaamProvider => Container.Resolve<ISaamProvider>();

        private AssayProtocolDataHub DataHub => Container.Resolve<AssayProtocolDataHub>();

        /// <summary>
        /// True only when Results and its Versions are both non-null and Versions has at least one
        /// element. A null at either level gives false.
        /// </summary>
        private bool HasCalculatedResults => Settings.Results?.Versions?.Any() == true;

        private QualityControlReporter QcReporter => Container.Resolve<QualityControlReporter>();

        private AnalysisRoutineWrapper AnalysisRoutine => Container.Resolve<AnalysisRoutineWrapper>();

        private PopupNotificationState PopupNotifications => Container.Resolve<PopupNotificationState>();

        private ProtocolVersionGuard VersionGuard => Container.Resolve<ProtocolVersionGuard>();

        private ReportHeaderFooterCustomizer HeaderFooterCustomizer => Container.Resolve<ReportHeaderFooterCustomizer>();

        public async Task<bool> CalculateAsync(bool isRecalculation)
        {
            return await CalculateWithProgressAsync(isRecalculation, runOnThreadPool: true);
        }

        /// <summary>
        /// With runOnThreadPool false, nothing in the flow awaits, so the task has already
        /// completed when Wait is called. Exceptions are turned into false inside, so Result
        /// returns a value rather than throwing for them.
        /// </summary>
        public bool Calculate(bool isRecalculation)
        {
            Task<bool> task = CalculateWithProgressAsync(isRecalculation, false);
            task.Wait();
            return task.Result;
        }

        private async Task<bool> CalculateWithProgressAsync(bool isRecalculation, bool runOnThreadPool)
        {
            // A second call during a run returns false at once, with no notification.
            if (calculationInProgress.IsSet)
            {
                return false;
            }

            calculationInProgress.Set();
            // Disposed in the finally block, so the metric is closed on success, failure and
            // exception alike.
            IDisposable metric = Performance.StartMetric(Level.Fourth);

            bool result;
            try
            {
                bool flag = await RunCalculationFlowAsync(isRecalculation, runOnThreadPool);
                result = flag;
            }
            catch (Exception exception)
            {
                // Any exception from preparation, analysis or the worker thread ends up here, is
                // logged and shown to the user, and becomes a false result.
                ReportUnexpectedError(exception);

                result = false;
            }
            finally
            {
                metric.Dispose();
                // Reset in finally, so a failed or throwing run does not block later calculations.
                calculationInProgress.Reset();
            }

            return result;
        }

        private void ReportUnexpectedError(Exception exception)
        {
            Log.Debug("Unexpected error occurred during calculation", exception);
            NotificationService.Show("Unexpected error occurred during calculation. Please see details in a log file.", "NormeRex", NotificationType.Error, NotificationOptionsHolder.DefaultNotificationOptions);
        }

        private async Task<bool> RunCalculationFlowAsync(bool isRecalculation, bool runOnThreadPool)
        {
            if (!PrepareCalculation(isRecalculation))
            {
                return false;
            }

            RemoveCalculationNotifications();
            // Captured before the report is appended as a version, so it reflects whether results
            // existed before this run.
            var isFirstCalculation = !HasCalculatedResults;

            if (!runOnThreadPool)
            {
                return PerformCalculation(isRecalculation, isFirstCalculation);
            }

            return await RunOnThreadPoolAsync(() => PerformCalculation(isRecalculation, isFirstCalculation));
        }

        /// <summary>
        /// Awaits the start of the progress notification, then queues the work. The
        /// TaskCompletionSource carries the work's result or exception back to the awaiting caller,
        /// where the exception is rethrown and caught by CalculateWithProgressAsync.
        /// </summary>
        private async Task<TResult> RunOnThreadPoolAsync<TResult>(Func<TResult> work)
        {
            var progress = await ProgressNotification.RunAsync(immediately: true);
            var completion = new TaskCompletionSource<TResult>();
            bool queued = ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        completion.SetResult(work());
                    }
                    catch (Exception exception)
                    {
                        completion.TrySetException(exception);
                    }
                    finally
                    {
                        // The progress notification is disposed on the worker thread once the work
                        // has finished, whether it succeeded or threw.
                        progress.Dispose();
                    }
                },
                    state: null);
            return await completion.Task;
        }

        private bool PerformCalculation(bool isRecalculation, bool isFirstCalculation)
        {
            // Popups are shown only on a recalculation with popup notifications enabled. For
            // example, isRecalculation false gives no popups, whatever the setting.
            var showPopups = isRecalculation && PopupNotifications.IsEnabled;
            var analysisResult = RunAnalysis(showPopups);

            if (!analysisResult.IsSuccess)
            {
                return false;
            }

            // Only a successful analysis reaches here. If storing the report fails, no version is
            // saved and no events run.
            if (!StoreReport(analysisResult.ReportFilePath))
            {
                return false;
            }

            // Saving the assay configuration as a version and refreshing the original run only
            // after the report has been stored as a results version.
            AssayContent.SaveAsVersion(AssayProtocolDataHub.AppVersion);

            AssayContent.RefreshOriginalVersion();
            // The Calculated event runs before quality control and the PreRender event, so its
            // scripts see the stored version but not yet the QC output.
            ExecuteCalculatedEvent();

            ExecuteQualityControl();
            RenderReport();

            return FinalizeCalculation(isFirstCalculation, isRecalculation);
        }

        /// <summary>
        /// The checks run in this order, and the first failure stops preparation before the audit
        /// entry is written or the PreCalculate event runs.
        /// </summary>
        private bool PrepareCalculation(bool isRecalculation)
        {
            if (!CanCalculate())
            {
                return false;
            }

            if (!ValidateDataFiles())
            {
                return false;
            }

            if (!VersionGuard.ValidateCalculation())
            {
                return false;
            }

            // Pushes the current version settings before the results package is initialised.
            if (!DataHub.PushCurrentVersionSettings(false, false))
            {
                return false;
            }

            InitResultsPackage();

            // Authorship is resolved only on the first calculation, when no results version exists
            // yet.
            if (!HasCalculatedResults)
            {
                if (!ResolveAuthorship(isRecalculation))
                {
                    return false;
                }
            }

            SecurityManager.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.Calculate);

            // Auditing and the PreCalculate event come after every gate has passed, so a rejected
            // calculation leaves no Calculate audit record.
            Auditor.CompareAndAudit();
            ExecutePreCalculateEvent();

            return true;
        }

        private CalculationResult RunAnalysis(bool showPopups)
        {
            string reportFilePath;
            // Pairs the analysis outcome with the report path it wrote, so PerformCalculation can
            // pass the path on.
            return new CalculationResult(AnalysisRoutine.TryPerformAnalysis(showPopups, out reportFilePath), reportFilePath);
        }

        private bool StoreReport(string filePath)
        {
            // The header and footer are applied before appending, so the stored version holds the
            // customised report.
            HeaderFooterCustomizer.Customize(filePath);

            // Fails if the append threw, or if the package still has no results version
            // afterwards.
            if (!AppendCalculatedVersion(filePath) || !HasCalculatedResults)
            {
                return false;
            }

            return true;
        }

        private bool FinalizeCalculation(bool isFirstCalculation, bool isRecalculation)
        {
            // The first calculation must also save its first results version. If that fails, the
            // new results package is deleted and the run reports failure.
            if (isFirstCalculation && !DataHub.SaveFirstResultsVersion(!isRecalculation))
            {
                DiscardResults();
                return false;
            }

            DataHub.SetCalculatedState(isFirstCalculation);
            DataHub.RaiseResultsVersionChanged();
            // Printing and export run last, after the state change and version-changed event have
            // been raised.
            DataHub.PerformAutomaticPrintOnCalculation(isFirstCalculation, isCommandLineArgInvocation: false, !isRecalculation);
            DataHub.PerformAutomaticExportOnCalculation(isFirstCalculation);
            return true;
        }

        private void ExecuteQualityControl()
        {
            var reportContext = Container.Resolve<ReportContext>();
            QcReporter.Execute(reportContext);
        }

        private bool CanCalculate()
        {
            if (OperationsPermissions.CanCalculate)
            {
                return true;
            }

            // For example, when IsProtocolOnly is true this shows "The protocol could not be
            // calculated while locked." with the title "Protocol Locked".
            NotificationService.Show(
                "The " + (IsProtocolOnly ? "protocol" : "results") + " could not be calculated while locked.",
                (IsProtocolOnly ? "Protocol" : "Results") + " Locked",
                NotificationType.Error,
                NotificationOptionsHolder.DefaultNotificationOptions);
            return false;
        }

        private void ExecutePreCalculateEvent()
        {
            Log.Debug("Executing `PreCalculate` script event.", LastExceptionHolder.LastException);
            // A null executor means there is nothing to run for this event, so the step is skipped
            // without error.
            var executor = ScriptingManager.PrepareExecutor<EventParametersBase>(EventType.PreCalculate);

            if (executor == null)
            {
                return;
            }

            executor.Execute(EventType.PreCalculate);
        }

        private void ExecuteCalculatedEvent()
        {
            Log.Debug("Executing `Calculated` script event.", LastExceptionHolder.LastException);
            var executor = ScriptingManager.PrepareExecutor<EventParametersBase>(EventType.Calculated);

            if (executor == null)
            {
                return;
            }

            executor.Execute(EventType.Calculated);
        }

        private void RemoveCalculationNotifications()
        {
            // Clears these three message groups so messages from an earlier calculation do not
            // stay on screen.
            SaamProvider.RemoveGroup("Calculation");
            SaamProvider.RemoveGroup("ResetReportTemplate");
            SaamProvider.RemoveGroup("MtaGenerated");
        }
        
        private bool ValidateDataFiles()
        {
            Log.Debug("Calculator.ValidateDataFiles()", LastExceptionHolder.LastException);
            Log.Debug("Checking if '" + Settings.Protocol.AssayXmlFilePath + "' file exists.", LastExceptionHolder.LastException);
            // Only the existence of the assay XML file is checked, not its contents. A missing
            // file shows an error message and stops the calculation.
            if (File.Exists(Settings.Protocol.AssayXmlFilePath))
                return true;

            Log.Error("'" + Settings.Protocol.AssayXmlFilePath + "' does not exist.", LastExceptionHolder.LastException);
            SaamProvider.Display(KnownNotifications.ProtocolDataMissedError, SaamMessageType.Error, true, false, "The local protocol data is missing or inaccessible. Please restart the application. See detailed information in logs.");
            return false;
        }

        private void InitResultsPackage()
        {
            // A package that already has versions is reused. Only a protocol without results gets
            // a new results package.
            if (HasCalculatedResults)
            {
                return;
            }

            Log.Debug("Initializing results package for protocol.", LastExceptionHolder.LastException);
            DataHub.InitResultsPackage();
        }

        private bool ResolveAuthorship(bool isRecalculation)
        {
            Log.Debug("Resolving results authorship permission.", LastExceptionHolder.LastException);
            // When the permission is not signed, the results package is discarded and the
            // calculation stops.
            if (ElectronicSignatures.ResolveResultsAuthorshipPermission(Settings.GetResultsSignaturesPath(), AuthoredOperation.Calculate, isDocumentReadOnly: false, !isRecalculation).IsSigned)
                return true;

            DiscardResults();
            return false;
        }

        private void DiscardResults()
        {   
            const string message = "The calculations were disregarded because the results could not be saved.";
            Log.Debug(message, LastExceptionHolder.LastException);

            // Deletes the whole results package, then notifies the data hub and shows a warning
            // with the same message that was logged.
            Settings.DeleteResultsPackage();
            DataHub.NotifyResultsFailedToSave();
            SaamProvider.Display(KnownNotifications.SaveForbiddenOnCalculation, SaamMessageType.Warning, true, false, message);
        }

        private bool AppendCalculatedVersion(string filePath)
        {
            // Materialised before the try block, so the finally block deletes the same set of
            // files that was passed to the append.
            var relatedFiles = GetRelatedFiles(filePath).ToList();

            try
            {
                Settings.AppendCalculatedVersion(filePath, relatedFiles);
                return true;
            }
            catch (Exception exception)
            {
                Log.Error("Failed to save the calculated results version.", exception);
                DataHub.DisplayTempFolderIssueSaam();

                return false;
            }
            finally
            {
                // The related files are deleted whether or not the append succeeded. The report
                // file itself is not in this list.
                DeleteTemporaryFiles(relatedFiles);
            }
        }


        private IEnumerable<string> GetRelatedFiles(string filePath)
        {
            // A missing report yields no related files, so nothing is appended alongside it or
            // deleted.
            if (!File.Exists(filePath))
            {
                return Enumerable.Empty<string>();
            }

            var directory = Path.GetDirectoryName(filePath) ?? "";

            var fileName = Path.GetFileName(filePath) ?? "";
            // For example, "abc.report.xml" becomes the pattern "abc*.*". This matches
            // "abc.report.xml" itself, which is filtered out below, and any other top-level file
            // whose name starts with "abc".
            var searchPattern = fileName.Replace(".report.xml", "*.*");

            // The comparison is ordinal and case-insensitive against the exact filePath string.
            // The result is lazy until the caller calls ToList.
            var files = Directory.GetFiles(directory,
                searchPattern,
                SearchOption.TopDirectoryOnly)
                .Where(file => !StringComparer.OrdinalIgnoreCase.Equals(file, filePath));

            return files;
        }

        private void DeleteTemporaryFiles(IEnumerable<string> files)
        {
            // Each file is handled on its own, so one failed delete is logged and the rest are
            // still attempted.
            foreach (var file in files)
            {
                try
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception exception)
                {
                    Log.Error("Failed to delete temporary file:" + file, exception);
                }
            }
        }


        private void RenderReport()
        {
            Log.Debug("Invoking report rendering.", LastExceptionHolder.LastException);
            var results = Settings.Results;
            // Uses the latest results version, or AssayResultsVersionHolder.Value when there are
            // no results. The only rendering work done here is raising the PreRender script event.
            ExecutePreRenderEvent(results == null ? AssayResultsVersionHolder.Value : results.Latest);
        }

        private void ExecutePreRenderEvent(IAssayPackageResultsVersion resultsVersion)
        {
            var executor = ScriptingManager.PrepareExecutor<PreRenderEventParameters>(EventType.PreRender);

            if (executor == null)
            {
                return;
            }

            // The report path is set on the parameters before Execute, so the script receives the
            // version's report file.
            executor.Parameters.ReportFilePath = resultsVersion.ReportFilePath;
            executor.Execute(EventType.PreRender);
        }

        /// <summary>
        /// Holds an analysis outcome together with the report file path it produced. Both values
        /// are fixed at construction.
        /// </summary>
        private class CalculationResult
        {
            private readonly bool isSuccess;
            private readonly string reportFilePath;

            public CalculationResult(bool success, string filePath)
            {
                isSuccess = success;
                reportFilePath = filePath;
            }

            public bool IsSuccess => isSuccess;

            public string ReportFilePath => reportFilePath;
        }
    }
}
