/*
 * Debounces an action: each Restart stores a state object and restarts a one-shot countdown.
 * Elapsed fires with the most recently stored state only if no further Restart or Stop arrives
 * within the interval.
 */
namespace NormeRex
{
    using System;
    using System.Timers;

    public class DelayOperationEngine : IDisposable
    {
        public const double DefaultDelayDuration = 2000.0;

        private readonly System.Timers.Timer timer;

        private object state;

        public DelayOperationEngine(double delayDurationInMilliseconds)
        {
            this.timer = new System.Timers.Timer { Interval = delayDurationInMilliseconds };
            this.timer.Elapsed += this.OnTimerElapsed;
        }

        public DelayOperationEngine() : this(DefaultDelayDuration)
        {
        }

        public event Action<object> Elapsed;

        private void RaiseElapsed()
        {
            var handler = this.Elapsed;
            if (handler == null)
            {
                return;
            }

            // Runs on the timer's callback thread, not the caller's, since the timer has no
            // synchronizing object set.
            handler.Invoke(this.state);
        }

        public void Restart(object state = null)
        {
            this.state = state;

            if (this.timer.Enabled)
            {
                this.timer.Stop();
            }

            this.timer.Start();
        }

        public void Stop()
        {
            if (this.timer.Enabled)
            {
                this.timer.Stop();
            }
        }

        public void Dispose()
        {
            var currentTimer = this.timer;
            if (currentTimer == null)
            {
                return;
            }

            currentTimer.Dispose();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first turns the auto-resetting timer into a single shot, so one Restart
            // yields at most one Elapsed.
            this.timer.Stop();
            this.RaiseElapsed();
        }
    }
}
