/*
 * Wizard closing arguments that also carry whether a calculation should run after the import.
 */
using NormeRex.Desktop.Dialogs;
namespace NormeRex.Desktop.Analysis.ViewModels
{
	public class ImportWizardClosingEventArgs: WizardClosingEventArgs
	{
		private readonly bool _performCalculation;
		public ImportWizardClosingEventArgs(bool? isSuccess, bool performCalculation) : base(isSuccess)
		{
			_performCalculation = performCalculation;
		}
		public bool PerformCalculation =>
			_performCalculation;
	}
}
