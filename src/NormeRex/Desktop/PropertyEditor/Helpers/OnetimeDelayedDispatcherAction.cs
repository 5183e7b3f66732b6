/*
 * Runs an action once on the WPF dispatcher after a delay, by starting a DispatcherTimer that
 * unhooks and stops itself on its first tick before calling the action.
 */
using System;
using System.Windows.Threading;

namespace NormeRex.Desktop.PropertyEditor.Helpers
{
  public static class OneTimeDelayedDispatcherAction
  {
    public static void Schedule(int delayMilliseconds, Action dispatcherAction)
    {
      Schedule(TimeSpan.FromMilliseconds(delayMilliseconds), dispatcherAction);
    }

    public static void Schedule(TimeSpan delay, Action dispatcherAction)
    {
      // The processor is not stored anywhere; the started timer's Tick handler is what still
      // references it until it fires.
      new DispatcherActionProcessor(delay, dispatcherAction);
    }

    private class DispatcherActionProcessor
    {
      private readonly Action _dispatcherAction;
      private readonly DispatcherTimer _timer = new DispatcherTimer();

      public DispatcherActionProcessor(TimeSpan delay, Action dispatcherAction)
      {
        _dispatcherAction = dispatcherAction;
        _timer.Interval = delay;
        _timer.Tick += OnTimerTick;
        _timer.Start();
      }
      private void OnTimerTick(object sender, EventArgs e)
      {
        // Unhooking and stopping before the call keeps the action to a single run, even if the
        // action itself is slow or throws.
        _timer.Tick -= OnTimerTick;
        _timer.Stop();
        // A null action still consumes the timer and simply does nothing.
        if (_dispatcherAction != null)
        {
          _dispatcherAction();
        }
      }
    }
  }
}
