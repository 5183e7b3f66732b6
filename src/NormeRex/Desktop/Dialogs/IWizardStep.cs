/*
 * Declares the contract every wizard step implements: flags for which buttons are available, plus
 * completion and progress state; events for navigating forward, navigating back and closing; and
 * Activate and MoveNext actions.
 */
using System;

namespace NormeRex.Desktop.Dialogs
{
    public interface IWizardStep
    {
        bool IsBackButtonAvailable { get; }
        bool IsNextButtonAvailable { get; }
        bool IsCancelButtonAvailable { get; }
        bool IsFinishButtonAvailable { get; }
        bool CanComplete { get; }
        bool IsRequestedProgress { get; }
        event Action<IWizardStep, IWizardStep> NavigatingTo;
        event Action<IWizardStep> NavigatingBack;
        event Action<IWizardStep, WizardClosingEventArgs> Closing;
        void Activate();
        void MoveNext();
    }
}
