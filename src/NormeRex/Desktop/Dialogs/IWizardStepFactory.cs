/*
 * Declares a factory for wizard steps, either generic or built from a supplied initializer or
 * factory delegate, plus helpers that build progress, failure and warning steps.
 */
using System;
using NormeRex;

namespace NormeRex.Desktop.Dialogs
{
    /// <summary>
    /// Returns a wizard step when invoked; CreateProgress and IProgressStep.Init take this
    /// delegate.
    /// </summary>
    public delegate IWizardStep WizardOperationProcessor();

    public interface IWizardStepFactory
    {
        T Create<T>() where T : IWizardStep;
        T Create<T>(Action<T> initializer) where T : IWizardStep;
        T Create<T>(Func<T> factory) where T : IWizardStep;

        IProgressStep CreateProgress(WizardOperationProcessor processor);
        IFailureStep CreateFailure(ErrorDetails errorDetails);
        IWarningStep CreateWarning(RichTextMessage message, Func<IWizardStep> nextStepFunc);
    }
}
