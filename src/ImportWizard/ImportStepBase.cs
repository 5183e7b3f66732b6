using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
	/// <summary>
	/// Предка для шагов, позволяющих выбрать действие импорта
	/// </summary>
	class AnalysisImportStepBase : ImportIntegrityStepViewModel
	{
		protected AnalysisImportStepBase(IDependencyContainer container) : base(container) { }

		/// <summary>
		/// Создание следующего шага в зависимости от успешности выполнения 
		/// </summary>
		/// <returns>Созданный шаг</returns>
		protected IWizardStep CreateImportResultStep()
		{
			// Only a successful result is stored in the context; on failure the context result is
			// left as it was.
			var result = Import();
			if (result.Success)
			{
				Context.Result = result;
				return StepFactory.Create<AutoImportConfigurationStep>();
			}

			// The error view hides the fix prompt and online button, leaving only the message.
			var error = new ErrorDetails(Description(result))
			{
				HideFixPrompt = true,
				HideOnlineButton = true
			};
			return StepFactory.CreateFailure(error);
		}

		/// <summary>
		/// Выполнение операции импорта
		/// </summary>
		/// <returns>Результат выполнения импорта</returns>
		private NormeRex.PlugIns.ImportMethod.IImportResult Import()
		{
			Log.Debug(
				$"Loading import data from file: {Context.FileSelection.GetFirstOrSingle()}");

			var importConfiguration = GetImportConfiguration();
			// Parses every selected file with the column and delimiter choices held in
			// Context.ListParseSettings.
			return ImportManager.Import(Context.FileSelection, importConfiguration, Context.Target.DataType);
		}

		/// <summary>
		/// Формирует описание результат импорта в удобочитаемом виде
		/// </summary>
		/// <param name="result">Результат выполнения импорта</param>
		/// <returns>Описание результата в виде строки</returns>
		private string Description(NormeRex.PlugIns.ImportMethod.IImportResult result)
		{
			// The importer's message is a format string; placeholder {0} takes the target name.
			return string.Format(result.ErrorMessage, Context.Target.GetDataImportTargetName());
		}

		/// <summary>
		/// Возвращает конфигурацию для импорта данных
		/// </summary>
		/// <returns>Конфигурация для импортера</returns>
		private NormeRex.PlugIns.DataImport.ImportConfiguration GetImportConfiguration()
		{
			// Always a direct CSV import with errors not ignored, so any parse error fails the
			// whole import.
			return new NormeRex.PlugIns.DataImport.ImportConfiguration(
				importMethod: NormeRex.Data.Xml.ImportMethod.Direct,
				settings: NormeRex.Data.Import.ImportMethodSettings.DirectCsv(Context.ListParseSettings),
				tryAllOnError: false);
		}
	}
}
