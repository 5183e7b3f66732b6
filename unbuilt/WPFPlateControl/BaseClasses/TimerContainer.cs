using System;
using System.Linq;
using System.Windows.Threading;
using WPFPlateControl.Interfaces;

namespace WPFPlateControl.BaseClasses
{
    /// <summary>
    /// A wrapper class for the DispatcherTimer
    /// </summary>
    internal class TimerContainer
    {
        /// <summary>
        /// A DispatcherTimer that is always running 
        /// </summary>
        static DispatcherTimer timer;

        IFlashing flashingObj;
        /// <summary>
        /// weakreference for flashingObj
        /// </summary>
        WeakReference weakref;
        /// <summary>
        /// static constructor initializes the static timer
        /// </summary>
        static TimerContainer()
        {
            // Created on the thread that first touches TimerContainer, so its ticks run on that
            // thread's dispatcher.
            timer = new DispatcherTimer();
            // All containers share this one timer, so an interval set by one container changes the
            // flash rate of every container.
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();
        }

        /// <summary>
        /// Constructor for the timer container
        /// </summary>
        /// <param name="flashObj">Any class that wants to be notified </param>
        public TimerContainer(IFlashing flashObj)
        {
            // The static Tick event holds this container strongly for as long as it stays
            // subscribed, but only a weak reference holds the flashing object.
            flashingObj = flashObj;
            //add to event handler
            timer.Tick += timer_Tick;
            //create a weak reference
            weakref = new WeakReference(flashingObj);
            //drop the strong reference to the object
            flashingObj = null;
        }
        /// <summary>
        /// Sets the interval on the shared timer, stopping and restarting it while doing so.
        /// </summary>
        /// <param name="milliseconds">The new interval in milliseconds</param>
        internal void SetTimerInterval(int milliseconds)
        {
            // Stopping and starting restarts the countdown, so the next tick comes a full interval
            // after this call; a negative value makes the Interval setter throw.
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Target is read twice, so it can be collected between the check and the cast;
            // flashingObj would then be null and the call would throw.
            if (weakref.Target != null)
            {
                IFlashing flashingObj = (IFlashing)weakref.Target;
                //make the weak reference to object call flash method
                flashingObj.Flashing();
            }
            else //otherwise remove it from the timer's event
            {
                // The handler unsubscribes only on a tick after its target has been collected, so
                // dead containers remain on the timer until then.
                timer.Tick -= timer_Tick;
            }
        }
    }
}
