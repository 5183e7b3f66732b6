/*
 * Runs lock and unlock of a window around optional storyboards, with storyboard starts and
 * instruction callbacks executed on the given dispatcher. Each call waits on a manual-reset gate,
 * _isAnimationComplete, closes it, and opens it again when done. When a lock storyboard exists,
 * the gate stays closed until its Completed event signals _animationCompleted, so an unlock
 * started meanwhile waits for the lock animation to end. Unlock does not wait for its own
 * storyboard.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NormeRex.Desktop.Analysis.Views
{
    public class MainWindowAnimationManager
    {
        /// <summary>
        /// Unset while a lock storyboard is running; the Completed handler sets it.
        /// </summary>
        private readonly ManualResetEvent _animationCompleted = new ManualResetEvent(false);
        /// <summary>
        /// Starts set so the first lock or unlock proceeds without waiting.
        /// </summary>
        private readonly ManualResetEvent _isAnimationComplete = new ManualResetEvent(true);

        private readonly Dispatcher _dispatcher;
        private readonly Storyboard _lockAnimation;
        private readonly Action _lockInstructions;
        private readonly Storyboard _unlockAnimation;
        private readonly Action _unlockInstructions;

        public MainWindowAnimationManager(Dispatcher dispatcher,
                                          Storyboard lockAnimation,
                                          Action lockInstructions,
                                          Storyboard unlockAnimation,
                                          Action unlockInstructions)
        {
            if(dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            _dispatcher = dispatcher;
            _lockAnimation = lockAnimation;
            if(_lockAnimation != null)
            {
                // The handler does not set the signal itself; a pool thread sets it after a 1 ms
                // sleep.
                _lockAnimation.Completed += (o, args) =>
                ThreadPool.QueueUserWorkItem(state =>
                                             {
                                                 Thread.Sleep(1);
                                                 _animationCompleted.Set();
                                             });
            }
            _lockInstructions = lockInstructions;
            _unlockAnimation = unlockAnimation;
            _unlockInstructions = unlockInstructions;
        }

        private void ExecuteInDispatcher(Action action)
        {
            if(action == null)
            {
                return;
            }
            if(_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                //waiting for Action to execute, because next thing we may do with it is
                //another animation, in which case we want both lock and unlock animations
                //to be valid.
                _dispatcher.Invoke(action, DispatcherPriority.Send);
            }
        }

        public async Task<object> LockWindow(string message)
        {
            TaskCompletionSource<object> animationCompleted = new TaskCompletionSource<object>();

            await ClaimAnimationGate();

            if(_lockAnimation != null)
            {
                // Reset before Begin so a signal left over from an earlier lock cannot end this
                // wait early.
                _animationCompleted.Reset();
                ExecuteInDispatcher(_lockAnimation.Begin);
                ExecuteInDispatcher(_lockInstructions);
                // A pool thread blocks until the storyboard completes, then reopens the gate and
                // completes the returned task, so the caller resumes only after the animation.
                ThreadPool.QueueUserWorkItem(state =>
                                             {
                                                 _animationCompleted.WaitOne();
                                                 _isAnimationComplete.Set();
                                                 animationCompleted.SetResult(true);
                                             });
            }
            else
            {
                ExecuteInDispatcher(_lockInstructions);
                animationCompleted.SetResult(true);
                _isAnimationComplete.Set();
            }

            return await animationCompleted.Task;
        }

        /// <summary>
        /// Waits, without blocking the calling thread, until any running lock or unlock has
        /// finished, then claims the gate.
        /// </summary>
        private async Task ClaimAnimationGate()
        {
            // A zero timeout returns at once when the gate is open; otherwise a pool thread blocks
            // on it, and the loop rechecks because another caller may have closed it again.
            while(!_isAnimationComplete.WaitOne(0))
            {
                await Task.Run(() => _isAnimationComplete.WaitOne());
            }
            _isAnimationComplete.Reset();
        }

        public async Task<object> UnlockWindow()
        {
            TaskCompletionSource<object> animationCompleted = new TaskCompletionSource<object>();
            await ClaimAnimationGate();

            if(_unlockAnimation != null)
            {
                // The storyboard is only started; the gate reopens right after the instructions
                // run.
                ExecuteInDispatcher(_unlockAnimation.Begin);
            }
            ExecuteInDispatcher(_unlockInstructions);

            animationCompleted.SetResult(true);
            _isAnimationComplete.Set();

            return await animationCompleted.Task;
        }
    }
}
