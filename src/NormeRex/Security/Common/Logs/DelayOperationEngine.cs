/*
 * Debounces an operation. Each Restart stores a state object and restarts a one-shot timer, so
 * subscribers run once, with the latest state, only after a full delay passes with no further
 * Restart. A ManualResetEvent is reset by Restart and set after the subscribers run or by Stop,
 * which lets callers block until the pending operation finishes or is cancelled. Dispose runs any
 * still-pending operation before releasing the timer and the event.
 */
using System;
using System.Threading;
using System.Timers;

namespace NormeRex.Security.Common.Logs {
    public class DelayOperationEngine : IDisposable {
        private readonly Action<object> _onElapsedAction;
        public const double DefaultDelayDuration = 2000; //ms
        private readonly System.Timers.Timer _delayTimer;
        /// <summary>
        /// Starts signalled, so a wait before the first Restart returns at once.
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(true);
        private object _state;
        private Action<object> _elapsedAction;

        public DelayOperationEngine(double delayDurationInMilliseconds, Action<object> onElapsed = null) {
            // With AutoReset false the timer fires once per Start, so subscribers run at most once
            // per Restart.
            _delayTimer = new System.Timers.Timer { Interval = delayDurationInMilliseconds, AutoReset = false };
            _delayTimer.Elapsed += delayTimer_Elapsed;
            // Kept so that Cleanup can unsubscribe exactly this callback later.
            _onElapsedAction = onElapsed;

            if (onElapsed != null) {
                Elapsed += onElapsed;
            }
        }
        public DelayOperationEngine() : this(DefaultDelayDuration) { }
        public event Action<object> Elapsed {
            add {
                Action<object> next;
                Action<object> previous;
                // Lock-free update that re-reads and recombines until no other thread has swapped
                // the delegate between the read and the CompareExchange.
                do {
                    previous = _elapsedAction;
                    next = (Action<object>)Delegate.Combine(previous, value);
                } while (Interlocked.CompareExchange(ref _elapsedAction, next, previous) != previous);
            }
            remove {
                Action<object> next;
                Action<object> previous;
                do {
                    previous = _elapsedAction;
                    next = (Action<object>)Delegate.Remove(previous, value);
                } while (Interlocked.CompareExchange(ref _elapsedAction, next, previous) != previous);
            }
        }
        public WaitHandle GetWaitHandle() {
            return _waitHandle;
        }

        private void OnElapsed() {
            _elapsedAction?.Invoke(_state);
            _waitHandle.Set();
        }
        public void Restart(object state = null) {
            // Reset before the timer starts, so a caller that waits right after Restart blocks
            // until OnElapsed sets the handle.
            _waitHandle.Reset();
            _state = state;
            // Stop then Start begins a full new interval. With the 2000 ms default, Restart at 0
            // ms and again at 1500 ms runs subscribers once, at about 3500 ms, with the second
            // state.
            if (_delayTimer.Enabled) {
                _delayTimer.Stop();
            }
            _delayTimer.Start();
        }

        /// <summary>
        /// Stops the timer and releases any waiter(s) without signalling the subscriber(s).
        /// </summary>
        public void Stop() {
            if (_delayTimer.Enabled) {
                _delayTimer.Stop();
            }
            _waitHandle.Set();
        }

        /// <summary>
        /// Signal any subscriber(s) if they had not been signalled and stop the timer.
        /// </summary>
        private void Cleanup() {
            // Enabled still being true means an operation is pending, so subscribers run now with
            // the stored state rather than being dropped.
            if (_delayTimer.Enabled) {
                OnElapsed();
                _delayTimer.Stop();
            }

            if (_onElapsedAction != null) {
                Elapsed -= _onElapsedAction;
            }
        }

        private void Dispose(bool disposing) {
            Cleanup();
            if (!disposing) {
                return;
            }

            _delayTimer?.Dispose();
            _waitHandle?.Dispose();
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~DelayOperationEngine() {
            Dispose(false);
        }

        #region EventHandlers
        private void delayTimer_Elapsed(object sender, ElapsedEventArgs e) {
            OnElapsed();
        }
        #endregion
    }
}
