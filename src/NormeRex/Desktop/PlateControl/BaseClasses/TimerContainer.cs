/*
 * Drives flashing through one dispatcher timer shared by every container, firing once a second
 * until the interval is changed. Each container subscribes to the tick and keeps only a weak
 * reference to its flashing object, so that object can be collected; the first tick after
 * collection unsubscribes the container.
 */
using System;
using System.Windows.Threading;
using NormeRex.Desktop.PlateControl.Interfaces;

namespace NormeRex.Desktop.PlateControl.BaseClasses
{
    internal class TimerContainer
    {
        private static DispatcherTimer timer;
        private IFlashing flashingObj;
        private WeakReference weakref;

        static TimerContainer()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();
        }

        public TimerContainer(IFlashing flashObj)
        {
            flashingObj = flashObj;

            timer.Tick += timer_Tick;

            weakref = new WeakReference(flashingObj);
            flashingObj = null;
        }

        /// <summary>
        /// The timer is static, so a new interval applies to every container, not just this one.
        /// </summary>
        internal void SetTimerInterval(int milliseconds)
        {
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (weakref.Target != null)
            {
                ((IFlashing)weakref.Target).Flashing();
            }
            else
            {
                timer.Tick -= timer_Tick;
            }
        }
    }
}
