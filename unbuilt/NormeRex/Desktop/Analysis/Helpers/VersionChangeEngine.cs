/*
 * Moves the hub's loaded assay package results from one version to another by running a fixed
 * sequence of step methods, each given the target version. Every step is recorded before it runs.
 * When a step throws, the recorded steps, including the failing one, are replayed in the same
 * order with the current version. The queues are drained as the engine runs, so after a successful
 * pass a second ChangeVersion call finds nothing to run and returns true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NormeRex.AssayPackageManager;
using NormeRex.Common.Logger;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Util;
using NormeRex.Desktop.Shared.Data;
using NormeRex.ReportXmlConversion;
using NormeRex.Desktop.Shared.Helpers;
using System.Linq;
using NormeRex.Desktop.Shared.Media;
using NormeRex.Security.Common;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class VersionChangeEngine
    {
        #region Fields

        /// <summary>
        /// Steps not yet run; each is dequeued before it runs.
        /// </summary>
        private readonly Queue<Action<IAssayPackageResultsVersion>> changeVersionActions;
        /// <summary>
        /// Steps already started, in start order; rollback replays them with the current version.
        /// </summary>
        private readonly Queue<Action<IAssayPackageResultsVersion>> rollbackActions;
        private readonly AssayProtocolDataHub AssayProtocolDataHub;
        /// <summary>
        /// Version to replay on failure; when null, ChangeVersion throws instead of rolling back.
        /// </summary>
        private readonly IAssayPackageResultsVersion currentVersion;
        private readonly IAssayPackageResultsVersion newVersion;

        #endregion

        #region Constructors

        public VersionChangeEngine(AssayProtocolDataHub dataHub, IAssayPackageResultsVersion newVersion,
                                   IAssayPackageResultsVersion currentVersion)
        {
            AssayProtocolDataHub = dataHub;
            this.currentVersion = currentVersion;
            this.newVersion = newVersion;
            changeVersionActions = new Queue<Action<IAssayPackageResultsVersion>>();
            rollbackActions = new Queue<Action<IAssayPackageResultsVersion>>();
            InitializeStepActions();
        }

        #endregion

        #region Methods

        private void InitializeStepActions()
        {
            // Enqueue order is run order, and rollback reuses it; for example, the protocol file
            // is copied into CurrentVersionFolder only after PopulateVersionFolder has filled that
            // folder.
            changeVersionActions.Enqueue(UpdateVersionSelection);
            changeVersionActions.Enqueue(PopulateAssayPackage);
            changeVersionActions.Enqueue(UpdateAssayProtocol);
            changeVersionActions.Enqueue(UpdateReportTemplate);
            changeVersionActions.Enqueue(UpdateAnalysisLog);
            changeVersionActions.Enqueue(UpdateConfig);
            changeVersionActions.Enqueue(UpdateAssayRunDetails);
        }

        public Boolean ChangeVersion()
        {
            var changeVersionSucceded = PerformChangeVersionActions();
            if (!changeVersionSucceded)
            {
                // Without a current version there is nothing to replay, so a failed change is
                // reported as an exception rather than false.
                if (currentVersion == null)
                {
                    throw new VersionChangingException(
                        "There is no version to perform rollback operation.",
                        Translations.ERROR_INTERNAL_ERROR);
                }

                try
                {
                    // A rollback failure is wrapped in a VersionChangingException, so a false
                    // return means the change failed and every replayed step completed without
                    // throwing.
                    PerformRollbackActions();
                }
                catch (Exception ex)
                {
                    throw new VersionChangingException(
                        "Unexpected error occurred while performing version rollback.", ex);
                }

                return false;
            }
            return true;
        }

        private Boolean PerformChangeVersionActions()
        {
            // Example: if UpdateAssayProtocol, the third step, throws, three steps are in
            // rollbackActions and the other four stay here unrun.
            while (changeVersionActions.Any())
            {
                var action = changeVersionActions.Dequeue();
                try
                {
                    // Recorded before invoking, so a step that fails partway is also replayed with
                    // the current version.
                    rollbackActions.Enqueue(action);
                    action.Invoke(newVersion);
                }
                catch (Exception ex)
                {
                    Write.Error("An error occurred while changing version.", ex);
                    // The exception is logged, not rethrown, and later steps stay queued.
                    return false;
                }
            }
            return true;
        }

        private void PerformRollbackActions()
        {
            while (rollbackActions.Any())
            {
                var action = rollbackActions.Dequeue();
                // Nothing is caught here, so the first failing rollback step stops the loop and
                // leaves the rest queued.
                action.Invoke(currentVersion);
            }
        }

        #region Change step methods

        /// <summary>
        /// Updates the version selection.
        /// </summary>
        /// <param name="version">The version.</param>
        private void UpdateVersionSelection(IAssayPackageResultsVersion version)
        {
            // The version is used only for logging; the rest of this step acts on the hub's
            // settings alone.
            Write.Debug(string.Format("Updating selected version to version at:{0}.", version.Path));
            AssayProtocolDataHub.Settings.DeleteNUVFolder();
        }

        /// <summary>
        /// Populates the selected version folder.
        /// </summary>
        /// <param name="version">The version.</param>
        private void PopulateAssayPackage(IAssayPackageResultsVersion version)
        {
            // UpdateAssayProtocol next copies the protocol file into this same folder.
            AssayProtocolDataHub.Settings.PopulateVersionFolder(AssayProtocolDataHub.Settings.CurrentVersionFolder,
                                                                version);
        }

        /// <summary>
        /// Updates the assay protocol.
        /// </summary>
        /// <param name="version">The version.</param>
        private void UpdateAssayProtocol(IAssayPackageResultsVersion version)
        {
            var destinationFileName = Path.Combine(AssayProtocolDataHub.Settings.CurrentVersionFolder,
                                                   AssayProtocolDataHub.Settings.ProtocolName);
            // Overwrite is allowed, and the settings are then pointed at the copy rather than at
            // the version's own file.
            File.Copy(version.AssayProtocolFilePath, destinationFileName, true);
            AssayProtocolDataHub.Settings.UpdateAssayProtocol(destinationFileName);
        }

        private void UpdateReportTemplate(IAssayPackageResultsVersion version)
        {
            // The version argument is unused; the call works from the hub's state as left by the
            // earlier steps.
            AssayProtocolDataHub.UpdateReportTemplateTemporaryFile(false, true);
        }

        /// <summary>
        /// Updates the analysis log.
        /// </summary>
        /// <param name="version">The version.</param>
        private void UpdateAnalysisLog(IAssayPackageResultsVersion version)
        {
            AssayProtocolDataHub.LoadReportVersionAnalysisLog(version);
        }

        private void UpdateConfig(IAssayPackageResultsVersion version)
        {
            AssayProtocolDataHub.UpdateConfig();
        }

        /// <summary>
        ///  Updates the assay run details.
        /// </summary>
        /// <param name="version">The version.</param>
        private void UpdateAssayRunDetails(IAssayPackageResultsVersion version)
        {
            var runDetails = NormeRexObjectSerializer.DeserializeFile<AssayRunDetails>(version.AssayRunDetailsFilePath);
            AssayProtocolDataHub.ApplyRunDetails(runDetails, true);
            // The folder update takes the hub's run details after ApplyRunDetails, not the
            // deserialized object directly.
            AssayProtocolDataHub.Settings.UpdateCurrentVersionFolder(AssayProtocolDataHub.GetRunDetails(), false, false);
        }

        #endregion

    #endregion
    }
}
