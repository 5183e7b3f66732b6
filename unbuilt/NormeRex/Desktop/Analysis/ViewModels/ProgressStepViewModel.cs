/*
 * Runs a wizard operation on a background STA thread, then navigates to the step it returns or to
 * an error step, and reports success to subscribers. PerformOperation invokes the processor and
 * turns any exception into a support message. OnOperationCompleted picks the destination, raises
 * navigation and then fires OperationCompleted, all on that background thread.
 */
using System;
using System.Threading;
using NormeRex.Common.Logger;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ProgressStepViewModel : WizardStepViewModelBase, IProgressStep
    {
        private readonly WizardOperationProcessor _operation;
        private Action<bool> _operationCompleted;

        public ProgressStepViewModel(AssayProtocolDataHub dataHub, WizardOperationProcessor operation) : 
            base(dataHub)
        {
            if (operation == null) throw new ArgumentNullException("operation");

            _operation = operation;
        }

        public event Action<bool> OperationCompleted
        {
            // Combines onto a snapshot and publishes it with CompareExchange, retrying if another
            // thread replaced the field meanwhile, so concurrent subscriptions are not lost.
            add
            {
                Action<bool> original;
                Action<bool> updated;
                do
                {
                    original = _operationCompleted;
                    updated = (Action<bool>) Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _operationCompleted, updated, original));
            }
            remove
            {
                Action<bool> original;
                Action<bool> updated;
                do
                {
                    original = _operationCompleted;
                    updated = (Action<bool>)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _operationCompleted, updated, original));
            }
        }

        private void OnOperationCompleted(NormeRex.Desktop.Dialogs.WizardStepViewModelBase destination, string error)
        {
            // A null or empty error means success, and the operation's destination is used even if
            // it is null.
            var success = String.IsNullOrEmpty(error);
            var destinationToUse = success
                ? destination
                : new ErrorWizardStepViewModel(_dataHub, error, true);
            base.RaiseNavigatingTo(destinationToUse);

            var handler = _operationCompleted;
            if (handler != null) handler(success);
        }

        public void PerformOperationAsync()
        {
            Thread thread = new Thread(PerformOperation) {IsBackground = true};
            // The apartment state must be set before Start, because it cannot change once the
            // thread runs. IsBackground lets the process exit without waiting for this thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void PerformOperation()
        {
            string error;
            NormeRex.Desktop.Dialogs.WizardStepViewModelBase destination = null;
            try
            {
                destination = _operation.Invoke(out error);
            }
            catch (Exception ex)
            {
                error = "The operation failed unexpectedly. If the problem occurs again, please contact support.";
                Write.Error(error, ex);
            }
            OnOperationCompleted(destination, error);
        }
    }
}
