/*
 * A wizard step built on AuthenticationContextStepViewModel with false as its flag, followed by
 * SharedFolderStep.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;

namespace SecuritySetup
{
	internal class PrivateFolderStep
		: AuthenticationContextStepViewModel
	{
		public PrivateFolderStep(IDependencyContainer container) : base(container, false)
		{
		}

		protected override WizardStepViewModelBase CreateNextStep()
		{
			return StepFactory.Create<SharedFolderStep>();
		}
	}
}
