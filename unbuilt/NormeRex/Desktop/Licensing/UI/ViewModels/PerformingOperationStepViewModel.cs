/*
 * Wizard step that runs a WizardOperationProcessor on a thread-pool thread and routes its outcome.
 * The processor returns the next step and reports failure through its out error text. An exception
 * becomes a logged fatal entry plus a generic message. HandleOperationCompleted then navigates on
 * success or sets Error on failure, and finally raises OperationCompleted with the result.
 */
using System;
using System.Threading;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class PerformingOperationStepViewModel : WizardStepViewModelBase
    {
        private readonly WizardOperationProcessor _operation;
        private string _error;

        public string Error
        {
            get { return _error; }
            private set
            {
                if (_error == value)
                {
                    return;
                }

                _error = value;
                RaisePropertyChanged("Error");
            }
        }

        public event Action<bool> OperationCompleted;

        public PerformingOperationStepViewModel(WizardOperationProcessor operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            _operation = operation;
        }

        /// <summary>
        /// Returns at once; the processor, the navigation and every event raised afterwards run on
        /// the worker thread, so handlers are invoked off the UI thread.
        /// </summary>
        public void PerformOperationAsync()
        {
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    string error = null;
                    WizardStepViewModelBase nextStep = null;

                    try
                    {
                        nextStep = _operation(out error);
                    }
                    catch (Exception e)
                    {
                        Log.Write.Fatal("Exception occured while performing a background operation.", e);

                        RaiseActivationStateUpdated(false);
                        error = "The operation could not be performed due to an internal error. Please contact support for assistance.";
                    }

                    HandleOperationCompleted(nextStep, error);
                });
        }

        private void HandleOperationCompleted(WizardStepViewModelBase nextStep, string error)
        {
            // Success is judged by the error text alone: null or empty means success.
            bool isSuccessful = string.IsNullOrEmpty(error);

            if (isSuccessful)
            {
                RaiseActivationStateUpdated(true);
                RaiseNavigatingTo(nextStep);
            }
            else
            {
                RaiseActivationStateUpdated(false);
                Error = error;
            }

            // Raised last, after navigation or Error has been set, so a listener sees the final
            // state.
            if (OperationCompleted != null)
            {
                OperationCompleted(isSuccessful);
            }
        }
    }
}
