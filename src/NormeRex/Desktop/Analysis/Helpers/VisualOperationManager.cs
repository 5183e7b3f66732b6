using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public static class VisualOperationManager
    {
        /// <summary>
        /// Stays null until AcquireDispatcher has been called.
        /// </summary>
        private static Dispatcher _dispatcher;

        #region LongRunningTask

        private static readonly object _lock = new object();
        private static int _counter = 0;

        /// <summary>
        /// Invoked when the UI needs to indicate that an asynchronous 
        /// operation has begun.
        /// </summary>
        public static event Func<string, Task> LongRunningTaskStarted;
        /// <summary>
        /// With no subscriber, this returns an already completed task so callers can always await
        /// the result.
        /// </summary>
        private static Task OnLongRunningTaskStarted(string message = null)
        {
            if(LongRunningTaskStarted != null)
            {
                return LongRunningTaskStarted(message);
            }
            // Only the first subscriber's task is returned when several handlers are attached.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Invoked when the UI needs to indicate that an asynchronous 
        /// operation has completed.
        /// </summary>
        public static event Func<Task> LongRunningTaskCompleted;
        private static Task OnLongRunningTaskCompleted()
        {
            if(LongRunningTaskCompleted != null)
            {
                return LongRunningTaskCompleted();
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Call this method to change the state of any operations waiting
        /// on the availability of the UI.
        /// </summary>
        /// <param name="state">
        /// True if the UI should await a given asynchronous operation; 
        /// false if the operation has completed.
        /// </param>
        /// <param name="message">
        /// The message that will be displayed in the UI while the
        /// long-running task is executing.
        /// </param>
        /// <returns>
        /// The task that is executing to display the UI to the user and wait
        /// for all asynchronous operations to complete.
        /// </returns>
        public static Task SetLongRunningTaskState(bool state, string message = null)
        {
            //multiple operations can be executing simultaneously
            lock(_lock)
            {
                //take note of whether we are currently awaiting any operations
                var oldState = _counter > 0;
                
                //increment or decrement the count of active operations
                _counter += state ? 1 : -1;

                //ensure something silly didn't happen
                if(_counter < 0)
                {
                    // An extra completion call is clamped at zero, so it cannot make a later start
                    // skip the Started notification.
                    _counter = 0;
                }

                //take note of whether we're supposed to be awaiting any operations now
                var newState = _counter > 0;


                //if there are any operations, and the UI isn't waiting for them to complete,
                //tell the UI to show itself
                if(newState && !oldState)
                {
                    // The events fire inside the lock; a handler that calls
                    // SetLongRunningTaskState again on the same thread re-enters the lock, which a
                    // Monitor allows.
                    return OnLongRunningTaskStarted(message) ?? Task.FromResult(0);
                }

                //if there aren't any operations, and we were waiting before, then
                //tell the UI to hide itself
                if(!newState && oldState)
                {
                    // Completed is raised only on the transition from at least one operation to
                    // none. For example, start, start, end, end raises Started once and Completed
                    // once.
                    return OnLongRunningTaskCompleted() ?? Task.FromResult(0);
                }

                //there's either no history of an operation and there's no operations now,
                //or there already history of an operation and there's still an operation.
                //Either way, the UI is handling the state transition.
                return Task.FromResult(0);
            }
        }

        #endregion

        public static Dispatcher Dispatcher
        {
            get { return _dispatcher; }
            private set { _dispatcher = value; }
        }

        /// <summary>
        /// Must be called on the UI thread, because CurrentDispatcher returns or creates the
        /// dispatcher of whichever thread calls it.
        /// </summary>
        public static void AcquireDispatcher()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }
    }
}
