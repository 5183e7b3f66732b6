/*
 * Supplies the setups for interactive import: one successful outcome per import target from the
 * config provider. It leaves out sample ID, container ID and field data targets whose import the
 * launch parameters already set. The sequence is built lazily, so each enumeration of Attempts
 * queries the provider again and reads the current launch flags.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;

#pragma warning disable 1591

namespace ImportWizard
{
    /// <summary>
    /// Provides setups of interactive import into experiment.
    /// </summary>
    class ImportTargetPlanner : SetoutsCollectionBase
    {
        public ImportTargetPlanner(AnalysisLaunchParameters analysisLaunchParameters, IImportConfigProvider importConfigProvider, ILog log)
            : base(analysisLaunchParameters, importConfigProvider, log)
        {
        }

        protected override IEnumerable<ImportOutcome> Attempts
        {
            get { return BuildAttempts(); }
        }

        /// <summary>
        /// Reports that this collection needs an import configuration to work.
        /// </summary>
        protected override bool RequiresImportConfig
        {
            get { return true; }
        }

        private IEnumerable<ImportOutcome> BuildAttempts()
        {
            foreach (var importTarget in ImportConfigProvider.GetAllImportTargets().Where(IsUncategorizedSupportedTarget))
                yield return ImportOutcome.CreateSuccess(importTarget, true);
        }

        /// <summary>
        /// Only these three known types can be excluded, and only when their matching launch flag
        /// is set; any other type is kept.
        /// </summary>
        private bool IsUncategorizedSupportedTarget(IImportTarget importTarget)
        {
            switch (importTarget.KnownType)
            {
                case ImportTargetKnownType.SampleIDs:
                    if (LaunchParameters.IsSampleIDsImportSet)
                        return false;
                    break;

                case ImportTargetKnownType.ContainerIDs:
                    if (LaunchParameters.IsContainerIDsImportSet)
                        return false;
                    break;

                case ImportTargetKnownType.FieldData:
                    if (LaunchParameters.IsFieldDataImportSet)
                        return false;
                    break;
            }

            return true;
        }
    }
}
