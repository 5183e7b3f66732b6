/*
 * Runs a supplied WizardOperationProcessor on a new background STA thread. When it finishes, the
 * view model navigates to the step the processor returned, or to an error step if the processor
 * reported an error or threw. OperationCompleted is raised after navigation and passes true when
 * an error occurred. Both navigation and the event happen on that background thread.
 */
using System;
using System.Threading;
using System.Runtime.ExceptionServices;

using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class ProgressStepViewModel : ProtocolWizardStepViewModelBase, IProgressStep
    {
        private readonly WizardOperationProcessor _operationProcessor;

        public event Action<Boolean> OperationCompleted;

        public ProgressStepViewModel(ProtocolWizardContext context, WizardOperationProcessor operation) : base(context)
        {
            // The processor is required, because the background thread calls it without checking.
            if (null == operation)
            {
                throw new ArgumentNullException("operation");
            }

            this._operationProcessor = operation;
        }

        #region private
        private void OnOperationCompleted(WizardStepViewModelBase nextStep, string error)
        {
            var isError = !string.IsNullOrEmpty(error);
            // Any non-empty error replaces the returned step with an error step. This also covers
            // the throw case, where nextStep is still null.
            RaiseNavigatingTo(nextStep = (isError) ? new ProtocolCreationErrorStepViewModel(_context, error) : nextStep);

            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null invocation.
            var handler = OperationCompleted;
            if (null != handler)
            {
                handler(isError);
            }
        }

        /// <summary>
        /// Performs the operation in a background thread.
        /// </summary>
        public void PerformOperationAsync()
        {
            // IsBackground keeps this thread from holding the process open at shutdown.
            var bgThread = new Thread(PerformOperateionAsync_BackgroundThread) { IsBackground = true };
            bgThread.SetApartmentState(ApartmentState.STA);
            bgThread.Start();
        }

        /// <summary>
        /// Performs the operation in the background thread.
        /// Any exceptions thrown from here *should* be more "fatal" than catchable.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void PerformOperateionAsync_BackgroundThread()
        {
            string error;
            WizardStepViewModelBase nextStep = null;

            try
            {
                // The processor returns the next step and sets error through its out parameter; a
                // null or empty error means success.
                nextStep = this._operationProcessor(out error);
            } catch (Exception ex)
            {
                // A fixed message replaces whatever the processor set, and the exception is logged
                // so its details are kept.
                error = "The operation failed unexpectedly. If the problem occurs again, please contact support.";
                Common.Logger.Write.Error(error, ex);
            }

            OnOperationCompleted(nextStep, error);
        }
        #endregion
    }
}
