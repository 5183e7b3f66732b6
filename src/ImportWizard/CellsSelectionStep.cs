/*
 * Wizard step where the user picks the spreadsheet cells that hold measurements, then continues
 * either to metadata configuration or straight to the import. An invalid selection leaves the step
 * in place. A valid one is stored on the shared ImportWizardContext before navigating, because
 * RunImport builds its configuration from it.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
namespace ImportWizard
{
	internal class CellsSelectionStep: MeasurementsCellsStepViewModelBase
	{
		private readonly ImportWizardContext _context;
		private readonly IImportManager _importManager;
		public CellsSelectionStep(IDependencyContainer container) : base(container)
		{
			_context = Container.Resolve<ImportWizardContext>();
			_importManager = Container.Resolve<IImportManager>();
		}
		protected override string WizardTitle =>
			"Import Wizard";

		protected override ImportWizardContextBase Settings =>
			Context;

		private ImportWizardContext Context =>
			_context;

		private IImportManager ImportManager =>
			_importManager;

		protected override void DoMoveNext()
		{
			CellsReferences selection = GetSelection();
			if (!ValidateSelection(selection))
			{
				return;
			}
			Context.CellsReferences = selection;
			RaiseNavigatingTo(CreateNextStep());
		}

		private IWizardStep CreateNextStep()
		{
			if (IsConfigureMetaImport)
			{
				return StepFactory.Create<MetaDataConfigurationStep>();
			}
			return StepFactory.CreateProgress(
				ProcessImport
			);
		}

		private IWizardStep ProcessImport()
		{
			var importResult = Context.RunImport();
			// The result is stored even when it is null or failed, so the context holds the latest
			// attempt.
			Context.Result = importResult;
			// A null result has no message of its own, so the generic import error is shown.
			if (importResult == null)
			{
				return StepFactory.CreateFailure(GetGenericImportError());
			}
			if (importResult.Success)
			{
				return StepFactory.Create<AutoImportConfigurationStep>();
			}
			return StepFactory.CreateFailure(new ErrorDetails(importResult.ErrorMessage));
		}
	}
}
