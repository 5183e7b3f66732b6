/*
 * Runs a WizardOperationProcessor delegate on a thread-pool thread, then either navigates to the
 * step it returns or shows the error text it reports. Success depends only on the error text being
 * null or empty. An exception thrown by the delegate is logged and replaced with a generic
 * message. Nothing runs until StartBackgroundWork is called, and every notification after that is
 * raised on the pool thread.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Licensing.UI.ViewModels;

namespace Activation.Wizard
{
    internal class BackgroundOperationStep : WizardStepViewModelBase
    {
        private readonly WizardOperationProcessor _operation;
        private string _error;

        public BackgroundOperationStep([NotNull] WizardOperationProcessor operation, [NotNull] ILog log)
            : base(log)
        {
            if (operation == null) throw new ArgumentNullException("operation");
            _operation = operation;
        }

        public string Error
        {
            get { return _error; }
            private set
            {
                if (Equals(_error, value)) return;
                _error = value;
                RaisePropertyChanged("Error");
            }
        }

        /// <summary>
        /// Raised after the base activation-state notification, with the same success flag.
        /// </summary>
        public event Action<bool> ActivationStateUpdated2;

        public void StartBackgroundWork()
        {
            // Queues DoModalOperation and returns at once, so Error, navigation and events are all
            // raised later from a pool thread.
            bool queued = ThreadPool.QueueUserWorkItem(DoModalOperation);
        }

        private void ProcessAsyncOperationResult(WizardStepViewModelBase stepViewModel, string errorText)
        {
            // The returned step is not checked. An empty error text counts as success even if
            // stepViewModel is null.
            bool success = String.IsNullOrEmpty(errorText);
            if (success)
            {
                RaiseActivationStateUpdated(true);
                RaiseNavigatingTo(stepViewModel);
            }
            else
            {
                RaiseActivationStateUpdated(false);
                Error = errorText;
            }

            // The handler is copied to a local, so an unsubscribe on another thread between the
            // check and the call cannot cause a null dereference.
            var handler = ActivationStateUpdated2;
            handler?.Invoke(success);
        }

        private void DoModalOperation(object unused)
        {
            string errorText;
            // Stays null when the delegate throws, so the failure path passes null along with the
            // generic message.
            WizardStepViewModelBase viewModel = null;
            try
            {
                viewModel = _operation(out errorText);
            }
            catch (Exception exception)
            {
                Log.Fatal("Exception occured while performing a background operation.", exception);
                // On this path listeners receive false here and again in
                // ProcessAsyncOperationResult.
                RaiseActivationStateUpdated(false);
                errorText = "The operation could not be performed due to an internal error. Please contact support for assistance.";
            }
            ProcessAsyncOperationResult(viewModel, errorText);
        }
    }
}
