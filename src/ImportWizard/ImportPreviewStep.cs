/*
 * Wizard step that shows the selected import file in a preview, lets the user choose columns and a
 * delimiter, and then starts the import. The constructor builds the preview and a spreadsheet from
 * the file selection and parse settings, then hands the spreadsheet to the column selector. Next
 * copies the selection into ListParseSettings and moves to a progress step that runs
 * CreateImportResultStep.
 */
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
	/// <summary>
	/// Базовый класс, формирующий шаги для выбора колонок и/или разделителей для файла в предпросмотре
	/// </summary>
	class ImportPreviewStep : AnalysisImportStepBase
	{
		private readonly NormeRex.Desktop.Wizard.Steps.PreviewBuilder previewBuilder;
		private readonly ColumnSelectorViewModel importColumnSelector;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="container">Контейнер зависимостей, содержащий необходимые службы</param>
		public ImportPreviewStep(IDependencyContainer container) : base(container)
		{
			this.previewBuilder = container.Resolve<NormeRex.Desktop.Wizard.Steps.PreviewBuilder>();
			Context.PreviewFile = PreviewBuilder.CreatePreview(Context.FileSelection);
			// SpreadsheetFile has to be created before InitializeFrom below, which receives it.
			Context.SpreadsheetFile = PreviewBuilder.CreateSpreadsheet(Context.FileSelection, Context.ListParseSettings);
			importColumnSelector = container.Resolve<ColumnSelectorViewModel>();
			ImportColumnSelector.InitializeFrom(Context.SpreadsheetFile);

			IsBackButtonAvailable = true;
			IsNextButtonAvailable = true;
			IsCancelButtonAvailable = false;
			IsFinishButtonAvailable = false;
		}

		private NormeRex.Desktop.Wizard.Steps.PreviewBuilder PreviewBuilder => previewBuilder;
		public ColumnSelectorViewModel ImportColumnSelector => importColumnSelector;

		protected override void DoMoveNext()
		{
			UpdateImportConfigurationColumns();
			// CreateImportResultStep is passed as a delegate. The progress step runs the import
			// with the settings just written, then gets the success or failure step from it.
			RaiseNavigatingTo(StepFactory.CreateProgress(CreateImportResultStep));
		}
		
		private void UpdateImportConfigurationColumns()
		{
			Context.ListParseSettings.Columns = ImportColumnSelector.SelectedColumnsIndexes.ToArray();
			Context.ListParseSettings.JoinBy = ImportColumnSelector.GetJoinByDelimiter();
		}
	}
}
