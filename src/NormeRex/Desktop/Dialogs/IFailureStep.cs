/*
 * Declares a forward-only wizard step that shows an error message, initialized from error details.
 */
using NormeRex;

namespace NormeRex.Desktop.Dialogs
{
    public interface IFailureStep : IWizardStep, IForwardOnlyWizardStep
    {
        RichTextMessage ErrorMessage { get; }
        bool CanCheckOnline { get; }
        void Init(ErrorDetails errorDetails);
    }
}
