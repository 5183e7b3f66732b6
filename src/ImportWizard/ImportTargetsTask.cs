/*
 * Supplies the base import task with a lazily built sequence of import attempts taken from four
 * setout providers, always in the order measurements, sample IDs, container IDs, then field data.
 * Every provider is built from the same launch parameters, import config provider and log that
 * this task was given. Providers that produce no attempt are skipped, and the task declares that
 * it needs no import config.
 */
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using System.Collections.Generic;

namespace ImportWizard
{
    internal class ImportTargetsTask : SetoutsCollectionBase
    {
        public ImportTargetsTask(AnalysisLaunchParameters launchParameters, IImportConfigProvider importConfigProvider, ILog log)
            : base(launchParameters, importConfigProvider, log)
        {
        }

        /// <summary>
        /// Because both helpers are iterators, each enumeration of this property builds fresh
        /// providers and calls CreateAttempt again rather than reusing earlier results.
        /// </summary>
        protected override IEnumerable<ImportOutcome> Attempts
        {
            get
            {
                return GetImportSteps();
            }
        }

        protected override bool RequiresImportConfig => false;

        private IEnumerable<ImportOutcome> GetImportSteps()
        {
            foreach (var provider in GetImportStepProviders())
            {
                var outcome = provider.CreateAttempt();
                // A provider returning null adds nothing, so the sequence can hold anywhere from
                // zero to four attempts.
                if (outcome != null)
                {
                    yield return outcome;
                }
            }
        }

        private IEnumerable<SetoutProviderBase> GetImportStepProviders()
        {
            yield return new MeasurementsSetoutProvider(LaunchParameters, ImportConfigProvider, Log);
            yield return new SampleIDsSetoutProvider(LaunchParameters, ImportConfigProvider, Log);
            yield return new ContainerIDsSetoutProvider(LaunchParameters, ImportConfigProvider, Log);
            yield return new FieldDataSetoutProvider(LaunchParameters, ImportConfigProvider, Log);
        }
    }
}
