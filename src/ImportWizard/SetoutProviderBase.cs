/*
 * Provides the shared flow for turning one requested import into an ImportOutcome. CreateAttempt
 * first asks the subclass whether the import is wanted and returns null when it is not. Otherwise
 * it asks the subclass for a target. A found target is wrapped as a success with the subclass's
 * TryAllImportsOnError value, and a missing one becomes a failure with the subclass's error
 * message. Both FindImportTarget overloads search every target the config provider lists.
 */
using System;
using System.Linq;
using NormeRex.Desktop.DataImport;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
    abstract class SetoutProviderBase
    {
        readonly NormeRex.PlugIns.AnalysisLaunchParameters launchParameters;
        readonly NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider;
        readonly NormeRex.PlugIns.Logging.ILog log;

        protected abstract bool TryAllImportsOnError { get; }

        protected abstract bool IsImportRequired();

        protected abstract NormeRex.Desktop.DataImport.IImportTarget CreateImportTarget();

        protected abstract string GetErrorMessage();

        protected SetoutProviderBase(NormeRex.PlugIns.AnalysisLaunchParameters launchParameters, NormeRex.Desktop.DataImport.IImportConfigProvider importConfigProvider, NormeRex.PlugIns.Logging.ILog log)
        {
            this.launchParameters = launchParameters ?? throw new System.ArgumentNullException(nameof(launchParameters));
            this.importConfigProvider = importConfigProvider ?? throw new System.ArgumentNullException(nameof(importConfigProvider));
            this.log = log ?? throw new System.ArgumentNullException(nameof(log));
        }

        protected NormeRex.PlugIns.AnalysisLaunchParameters LaunchParameters => launchParameters;

        protected NormeRex.Desktop.DataImport.IImportConfigProvider ImportConfigProvider => importConfigProvider;

        protected NormeRex.PlugIns.Logging.ILog Log => log;

        public ImportOutcome CreateAttempt()
        {
            // Null means nothing was requested. A failure outcome instead means the import was
            // requested but no target matched.
            if (!IsImportRequired())
                return null;

            NormeRex.Desktop.DataImport.IImportTarget importTarget = CreateImportTarget();
            return CreateOutcome(importTarget);
        }

        ImportOutcome CreateOutcome(NormeRex.Desktop.DataImport.IImportTarget importTarget)
        {
            if (importTarget != null)
                return ImportOutcome.CreateSuccess(importTarget, TryAllImportsOnError);

            return ImportOutcome.CreateFailure(GetErrorMessage());
        }

        protected NormeRex.Desktop.DataImport.IImportTarget FindImportTarget(NormeRex.Data.DataType dataType)
        {
            // Returns the first target whose data type matches, or null when none does, which
            // CreateOutcome turns into a failure.
            return ImportConfigProvider.GetAllImportTargets().FirstOrDefault(target => target.DataType == dataType);
        }

        protected NormeRex.Desktop.DataImport.IImportTarget FindImportTarget(string targetName)
        {
            // Names are compared ordinally, ignoring case. The first match in the provider's order
            // wins, and null means no match.
            return ImportConfigProvider.GetAllImportTargets().FirstOrDefault(target => target.ImportTargetName.Equals(targetName, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
