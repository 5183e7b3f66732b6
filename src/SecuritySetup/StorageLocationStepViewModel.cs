/*
 * Wizard step for the storage location whose only logic is choosing where Next leads. That choice
 * depends on the wizard context's configuration source, whether ProtectedFolder exists, and
 * whether the context logs to a secondary method.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using System.Windows;

namespace SecuritySetup
{
    internal class StorageLocationStepViewModel : ConfigurationStepViewModelBase
    {
        public StorageLocationStepViewModel(IDependencyContainer container) : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
        }
        protected override void DoMoveNext()
        {
            var nextStep = GetNextStep();

            RaiseNavigatingTo(nextStep);
        }

        private IWizardStep GetNextStep()
        {
            // ExistingDataStep is reached only when the source is WizardStep.Middle and the
            // protected folder exists.
            if (Context.ConfigurationSource != WizardStep.Middle || !ProtectedFolder.Exists())
            {
                return Context.LogsToSecondaryMethod() ? StepFactory.Create<LoggingMethodStep>() : StepFactory.Create<ApplyConfigurationStepViewModel>();
            }

            return StepFactory.Create<ExistingDataStep>();
        }
    }
}
