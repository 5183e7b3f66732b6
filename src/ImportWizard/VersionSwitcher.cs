/*
 * Switches the package's active results version by running a fixed queue of steps against the new
 * version. Each step is recorded as executed just before it runs. If any step throws, every
 * recorded step is replayed in the same order with the previous version to restore it. A missing
 * previous version or a failing replay raises VersionChangingException. The queues are drained as
 * they run, so each instance applies its steps only once.
 */
namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Package;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Packages;
    using NormeRex.Desktop.Analysis.Helpers;

    internal class VersionSwitcher
    {
        private readonly IDependencyContainer _container;
        /// <summary>
        /// These are the steps still to run against the new version, taken in FIFO order.
        /// </summary>
        private readonly Queue<Action<IAssayPackageResultsVersion>> _pendingSteps;
        /// <summary>
        /// These are the steps already started, including one that threw, kept in order for
        /// rollback.
        /// </summary>
        private readonly Queue<Action<IAssayPackageResultsVersion>> _executedSteps;
        private readonly PackageContent _package;
        private readonly AssayProtocolDataHub _dataHub;
        private readonly ILog _log;
        private readonly IAssayPackageResultsVersion _previousVersion;
        private readonly IAssayPackageResultsVersion _newVersion;
        public VersionSwitcher(IDependencyContainer container, IAssayPackageResultsVersion newVersion, IAssayPackageResultsVersion previousVersion)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }
            _container = container;
            _package = _container.Resolve<PackageContent>();
            _dataHub = _container.Resolve<AssayProtocolDataHub>();
            _log = _container.Resolve<ILog>();
            _previousVersion = previousVersion;
            _newVersion = newVersion;
            _pendingSteps = new Queue<Action<IAssayPackageResultsVersion>>();
            _executedSteps = new Queue<Action<IAssayPackageResultsVersion>>();
            InitializeSteps();
        }

        private IDependencyContainer Container => _container;
        private PackageContent Package => _package;
        private AssayProtocolDataHub DataHub => _dataHub;
        private ILog Log => _log;

        /// <summary>
        /// The enqueue order is both the execution order and the rollback replay order.
        /// </summary>
        private void InitializeSteps()
        {
            _pendingSteps.Enqueue(ClearNuvFolder);
            _pendingSteps.Enqueue(PopulateCurrentVersion);
            _pendingSteps.Enqueue(UpdateReportTemplate);
            _pendingSteps.Enqueue(ReloadConfig);
            _pendingSteps.Enqueue(ApplyRunDetails);
        }

        /// <summary>
        /// Returns true when every step succeeded and false after a completed rollback. It throws
        /// instead when there is no previous version or the rollback itself fails.
        /// </summary>
        public bool ApplyVersion()
        {
            if (!TryApplySteps())
            {
                if (_previousVersion == null)
                {
                    throw new VersionChangingException("There is no version to perform rollback operation.");
                }
                try
                {
                    Rollback();
                }
                catch (Exception ex)
                {
                    throw new VersionChangingException("Unexpected error occurred while performing version rollback.", ex);
                }
                return false;
            }
            return true;
        }

        private bool TryApplySteps()
        {
            while (_pendingSteps.Any())
            {
                var step = _pendingSteps.Dequeue();

                try
                {
                    // The step is recorded before it is invoked, so a step that fails partway is
                    // still replayed. For example, if ReloadConfig throws, rollback reruns
                    // ClearNuvFolder, PopulateCurrentVersion, UpdateReportTemplate and
                    // ReloadConfig with the previous version.
                    _executedSteps.Enqueue(step);
                    step(_newVersion);
                }
                catch (Exception ex)
                {
                    // The pending steps after the failed one are never tried.
                    Log.Error("An error occurred while changing version.", ex);
                    return false;
                }
            }
            return true;
        }

        private void Rollback()
        {
            while (_executedSteps.Any())
            {
                // Rollback reruns the same step methods with the previous version rather than
                // undoing them. An exception stops the replay and reaches ApplyVersion.
                _executedSteps.Dequeue()(_previousVersion);
            }
        }

        private void ClearNuvFolder(IAssayPackageResultsVersion version)
        {
            Log.Debug("Updating selected version to version at:" + version.Path + ".");
            // The version is used here only for the log message.
            Package.DeleteNUVFolder();
        }

        private void PopulateCurrentVersion(IAssayPackageResultsVersion version)
        {
            // The current version folder is populated from the given version before its protocol
            // is loaded.
            Package.PopulateVersionFolder(Package.CurrentVersionFolder, version);
            Package.LoadCurrentVersionProtocol();
        }

        private void UpdateReportTemplate(IAssayPackageResultsVersion version)
        {
            DataHub.UpdateReportTemplateTemporaryFile(false, true);
        }

        private void ReloadConfig(IAssayPackageResultsVersion version)
        {
            DataHub.ReloadConfig(UpdateReason.VersionChanged);
        }

        private void ApplyRunDetails(IAssayPackageResultsVersion version)
        {
            var runDetails = ModelSerializer.DeserializeFile<AssayRunDetails>(version.AssayRunDetailsFilePath);
            var assay = runDetails.Assay;
            
            // Run details without an original protocol name take the file-name part of the
            // version's protocol path, so a path ending in "assay.xml" gives "assay.xml".
            if (assay.ProtocolOriginalFileName == null)
            {
                var fileName = System.IO.Path.GetFileName(version.AssayProtocolFilePath);
            
                assay.ProtocolOriginalFileName = fileName;
            }
            DataHub.ApplyRunDetails(runDetails, true);
            // The folder is updated from the run details read back from the data hub after
            // applying.
            Package.UpdateCurrentVersionFolder(DataHub.GetRunDetails(), false, false);
        }
    }
}
