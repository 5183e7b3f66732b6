using System;
using System.Threading;
using System.Timers;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Shows a busy indicator while at least one Run handle is open. A 100 ms timer checks the open
    /// count and calls the start or completed callback only when the count crosses between zero and
    /// non-zero.
    /// </summary>
    public class VisualOperationManager<T> :
        IProgressNotification where T : class
    {
        readonly System.Timers.Timer _timer;
        HandleTaskStartedDelegate<T> _taskStartedCallback;
        HandleTaskCompletedDelegate<T> _taskCompletedCallback;
        int _requestCounter;
        T _handle;
        bool _showTimerOpened;
        readonly object syncRoot = new object();

        /// <summary>
        /// Create a common visual operation manager that uses a timer
        /// so that it can keep the show operation open for a decent period
        /// of time.
        /// </summary>
        public VisualOperationManager()
        {
            _timer = new System.Timers.Timer();
            // The interval is in milliseconds, so a handle opened and disposed within about 100 ms
            // may never show the indicator.
            _timer.Interval = 100;
            _timer.Elapsed += _timer_Elapsed;
        }

        void _timer_Elapsed(object sender, EventArgs e)
        {
            // Queue up the work on thread pool
            ThreadPool.QueueUserWorkItem(UpdateProgressInBackground);
        }

        /// <summary>
        /// Take callbacks from the thread pool and run
        /// the main update process in thread pool.
        /// </summary>
        /// <param name="arg"></param>
        void UpdateProgressInBackground(object arg)
        {
            // The timer is switched off while inside the lock, so a tick queued before it stopped
            // waits here instead of running UpdateProgress in parallel.
            lock (syncRoot)
            {
                // disable the timer for this period so that it 
                // doesn't duplicate in the thread pool
                _timer.Enabled = false;

                // Now we are thread-safe from the timer 
                // firing again early on this operation.
                UpdateProgress();

                // Done with thread safe block
                _timer.Enabled = true;
            }
        }

        public void RegisterHandlers(HandleTaskStartedDelegate<T> taskStarted, HandleTaskCompletedDelegate<T> taskCompleted)
        {
            // The timer is stopped while the callbacks are swapped, so a tick cannot see one
            // callback replaced and the other not.
            _timer.Enabled = false;

            _taskStartedCallback = taskStarted ?? throw new ArgumentNullException(nameof(taskStarted));
            _taskCompletedCallback = taskCompleted ?? throw new ArgumentNullException(nameof(taskCompleted));

            // The timer only starts here, so before RegisterHandlers is called, Run counts
            // requests but nothing is ever shown.
            _timer.Enabled = true;
        }

        /// <summary>
        /// Increment the reference count and potentially show the progress indicator.
        /// </summary>
        public IDisposable Run(bool immediately = false)
        {
            return new OperationHandle(this, immediately);
        }

        /// <summary>
        /// Private method that has the logic to reference count
        /// and possibly call the progress bar stuff
        /// </summary>
        void IncrementReferences(bool immediately)
        {
            // Continue locking
            System.Threading.Monitor.Enter(this);
            try
            {
                _requestCounter++;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }

            // Only the first open request with immediately set updates on the calling thread;
            // otherwise the next timer tick picks the change up.
            if (immediately && _requestCounter == 1)
            {
                // OK, this is a special case, the first request for a waiting 
                // cursor and we want it now.
                UpdateProgressInBackground(null);
            }
        }

        /// <summary>
        /// Decrement the reference count and potentially try to 
        /// close the progress indicator stuff.
        /// </summary>
        void DecrementReferences()
        {
            lock (this)
            {
                // The count never drops below zero, so extra Dispose calls cannot leave a negative
                // balance that would block the next Run.
                _requestCounter = _requestCounter >= 1 ? _requestCounter - 1 : 0;
            }
        }

        /// <summary>
        /// A utility method to open up the wait cursor
        /// if there has been a change in state
        /// </summary>
        void UpdateProgress()
        {
            lock (this)
            {
                var oldShowTimerState = _showTimerOpened;
                // Only the change between zero and non-zero matters. Nested Run calls that take
                // the count from 1 to 3 do not invoke the start callback again.
                var newShowProgressBarState = _requestCounter > 0;

                // If not changed, no need to do anything
                if (oldShowTimerState == newShowProgressBarState)
                {
                    return;
                }

                // State has changed
                _showTimerOpened = newShowProgressBarState;
            }

            // Have the subscriber do their action outside the lock
            if (_showTimerOpened)
            {
                // The value returned by the start callback is kept so the completed callback gets
                // the same handle.
                _handle = _taskStartedCallback?.Invoke();
            }
            else
            {
                // Either way, dispose
                _taskCompletedCallback?.Invoke(_handle);
                (_handle as IDisposable)?.Dispose();
                // The handle is cleared so a later completed callback never receives an already
                // disposed handle.
                _handle = null;
            }
        }

        /// <summary>
        /// Increment a reference count to make sure that an
        /// operation is open and then decrement when done
        /// so that the operation is closed.
        /// </summary>
        class OperationHandle :
            IDisposable
        {
            readonly VisualOperationManager<T> _instance;

            /// <summary>
            /// Create an operation handle for a visual operation manager
            /// and reference count it.
            /// </summary>
            /// <param name="instance">Operation manager</param>
            /// <param name="immediately">To run the increment on this thread</param>
            public OperationHandle(VisualOperationManager<T> instance, bool immediately)
            {
                // Check state
                _instance = instance ?? throw new ArgumentNullException(nameof(instance));

                // This will tick the count
                _instance.IncrementReferences(immediately);
            }

            /// <summary>
            /// Disposed the increment reference count when done
            /// with the callbacks.
            /// </summary>
            public void Dispose()
            {
                // Each handle decrements once per Dispose call; disposing the same handle twice
                // decrements twice.
                _instance.DecrementReferences();
            }
        }
    }
}
