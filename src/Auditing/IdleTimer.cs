using System;
using System.Windows.Threading;

namespace Auditing
{
    /// <summary>
    /// Raises <see cref="Action"/> once the given interval has passed without a call to
    /// <see cref="Resync"/>; every call starts the interval again.
    /// </summary>
    internal sealed class IdleTimer : IDisposable
    {
        private readonly DispatcherTimer timer;

        public IdleTimer(double intervalMilliseconds)
        {
            this.timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(intervalMilliseconds) };
            this.timer.Tick += this.OnTick;
        }

        public event EventHandler Action;

        public void Resync()
        {
            this.timer.Stop();
            this.timer.Start();
        }

        public void Dispose()
        {
            this.timer.Stop();
            this.timer.Tick -= this.OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            this.timer.Stop();
            this.Action?.Invoke(this, EventArgs.Empty);
        }
    }
}
