/*
 * Declares a forward-only wizard step that shows a warning; its Init also takes a function that
 * returns a wizard step.
 */
using System;
using NormeRex;

namespace NormeRex.Desktop.Dialogs
{
    public interface IWarningStep : IWizardStep, IForwardOnlyWizardStep
    {
        RichTextMessage WarningMessage { get; }
        void Init(RichTextMessage warningMessage, Func<IWizardStep> nextStepFunc);
    }
}
