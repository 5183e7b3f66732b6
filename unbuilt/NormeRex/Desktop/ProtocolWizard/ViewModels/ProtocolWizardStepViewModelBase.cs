/*
 * Base for protocol wizard steps; it holds the shared ProtocolWizardContext that each step reads
 * and passes to the next step.
 */
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public abstract class ProtocolWizardStepViewModelBase : WizardStepViewModelBase
    {
        protected readonly ProtocolWizardContext _context;

        protected ProtocolWizardStepViewModelBase(ProtocolWizardContext context)
        {
            _context = context;
        }
    }
}
