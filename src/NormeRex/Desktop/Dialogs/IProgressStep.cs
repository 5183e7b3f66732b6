/*
 * Declares a forward-only wizard step that is initialized with a processor delegate and can be
 * started.
 */
namespace NormeRex.Desktop.Dialogs
{
    public interface IProgressStep : IWizardStep, IForwardOnlyWizardStep
    {
        void Init(WizardOperationProcessor processor);
        void Start();
    }
}
