using System;
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.Wizard.Protocol
{
    /// <summary>
    /// Wizard steps that report their progress should implement this interface.
    /// </summary>
    public interface IProgressStep
    {
        /// <summary>
        /// Occurs when the underlying Wizard step reports completion of its operation.
        /// </summary>
        event Action<bool> OperationCompleted;

        /// <summary>
        /// Starts the step's operation asynchronously; completion is reported through OperationCompleted.
        /// </summary>
        void PerformOperationAsync();
    }

    /// <summary>
    /// Defines the Wizard operation's performer.
    /// </summary>
    /// <param name="error">The error.</param>
    public delegate WizardStepViewModelBase WizardOperationProcessor(out string error);

    
}
