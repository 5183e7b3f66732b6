/*
 * Parse settings step whose next step depends on the target: measurements targets go to
 * CellsSelectionStep, others to CellSelectionStepViewModel.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
namespace ImportWizard
{
	internal class ParseCellsSettingsStep: ParseCellsSettingsStepViewModelBase
	{
		private readonly ImportWizardContext _context;
		public ParseCellsSettingsStep(IDependencyContainer container) : base(container)
		{
			_context = Container.Resolve<ImportWizardContext>();
		}
		private ImportWizardContext Context =>
			_context;

		protected override ImportWizardContextBase Settings =>
			Context;

		protected override IWizardStep GetNextStep()
		{
			// This reads the context's Target, so the target must be set before Next.
			if (Context.IsTargetMeasurements)
			{
				return StepFactory.Create<CellsSelectionStep>();
			}
			return StepFactory.Create<CellSelectionStepViewModel>();
		}
	}
}
