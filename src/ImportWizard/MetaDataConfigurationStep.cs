/*
 * Wizard step where the user marks metadata cells in the workbook before the import runs. The
 * workbook is initialised from the context's spreadsheet and any earlier MetaConfig, so returning
 * to the step shows the previous choices. On Next the current metadata is validated. Errors show a
 * message box and keep the step; otherwise the metadata is saved to the context and a progress
 * step runs the import.
 */
using System.Windows;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
namespace ImportWizard
{
	internal class MetaDataConfigurationStep: CellsImportStepViewModelBase<MetaDataConfigurationViewModel>
	{
		private readonly ImportWizardContext _context;
		private readonly IImportManager _importManager;
		public MetaDataConfigurationStep(IDependencyContainer container) : base(container)
		{
			_context = Container.Resolve<ImportWizardContext>();
			_importManager = Container.Resolve<IImportManager>();
			IsBackButtonAvailable = true;
			IsNextButtonAvailable = true;
			IsCancelButtonAvailable = false;
			IsFinishButtonAvailable = false;
		}
		protected override string WizardTitle =>
			"Import Wizard";

		protected override ImportWizardContextBase Settings =>
			Context;

		private ImportWizardContext Context =>
			_context;

		private IImportManager ImportManager =>
			_importManager;

		protected override void InitWorkbook()
		{
			Workbook.Init(Context.SpreadsheetFile, Context.MetaConfig);
		}

		protected override void DoMoveNext()
		{
			var validationResult = ValidateWorkbookCurrent(out var meta);
			if (!validationResult)
			{
				return;
			}
			Context.MetaConfig = meta;
			var step =
				StepFactory.CreateProgress(
					ProcessImport
				);
			RaiseNavigatingTo(step);
		}

		private bool ValidateWorkbookCurrent(out ImportMeta[] meta)
		{
			// GetCurrent returns the metadata together with an error message, and only a null or
			// empty message counts as valid.
			meta = Workbook.GetCurrent(out var msg);
			if (string.IsNullOrEmpty(msg))
			{
				return true;
			}
			var mbResult = MessageBoxManager.Show(
				$"* {msg}\r\n" +
				$"Please fix described errors and try again.",
				WizardTitle,
				MessageBoxButton.OK,
				MessageBoxImage.Hand
			);
			return false;
		}

		private IWizardStep ProcessImport()
		{
			var result = Context.RunImport();
			Context.Result = result;
			// Success moves to AutoImportConfigurationStep, a failed result shows its own message
			// and a null result shows the generic error.
			return result != null ?
				result.Success
				? StepFactory.Create<AutoImportConfigurationStep>()
				: StepFactory.CreateFailure(new ErrorDetails(result.ErrorMessage))
				: StepFactory.CreateFailure(GetGenericImportError())
				;
		}
	}
}
