/*
 * A wizard view model whose only own work is setting its title.
 */
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.QualityControl.Wizard.ViewModels
{
	public class QualityControlWizardViewModel : WizardViewModel
	{
		public QualityControlWizardViewModel()
		{
			Title = "Quality Control Wizard";
		}
	}
}
