/*
 * Wizard opening on the given first step with a fixed title, otherwise behaving as its base.
 */
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.QualityControl.ViewModels
{
	public class QualityControlWizardViewModel : WizardViewModel
	{
        public QualityControlWizardViewModel(WizardStepViewModelBase initialStep)
			: base(initialStep)
		{
            Title = "Quality Control Wizard";
		}
	}
}
