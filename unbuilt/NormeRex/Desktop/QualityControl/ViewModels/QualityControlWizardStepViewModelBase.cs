/*
 * Gives each derived wizard step read-only access to the shared context passed to its constructor.
 */
using MVC = NormeRex.Common;
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.QualityControl.ViewModels
{
	public abstract class QualityControlWizardStepViewModelBase : WizardStepViewModelBase
	{
		protected readonly QualityControlWizardContext _context;

		protected QualityControlWizardStepViewModelBase(QualityControlWizardContext context)
		{
            _context = context;
		}
	}
}
