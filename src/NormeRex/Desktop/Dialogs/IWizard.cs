/*
 * Declares a wizard that exposes its current step and is initialized with a step.
 */
namespace NormeRex.Desktop.Dialogs
{
    public interface IWizard
    {
        IWizardStep CurrentStep { get; }
        void Init(IWizardStep step);
    }
}
