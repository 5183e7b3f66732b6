namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using NormeRex.Common;

    /// <summary>
    /// Collapses rapid value changes into one callback after 300 ms of quiet, run on the thread
    /// that created the setter.
    /// </summary>
    public class DelayedBoundPropertySetter<T>
    {
        private readonly Action<T> _onSetValueCallback;
        /// <summary>
        /// Captured at construction, so the setter must be created on the UI thread for callbacks
        /// to be marshalled there.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly Thread _mainThread = Thread.CurrentThread;
        private T _value;

        private readonly DelayOperationEngine _delayedSetter = new DelayOperationEngine(300);

        public DelayedBoundPropertySetter(T defaultValue, Action<T> onSetValueCallback)
        {
            _value = defaultValue;
            _onSetValueCallback = onSetValueCallback;
            _delayedSetter.Elapsed += OnSetValue;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Trace.WriteLine($"{DateTime.Now:HH:mm:ss.ffff}: Property updated with: {value}");
                if (_context == null)
                {
                    // no synchronization context --> execute on the spot
                    OnSetValue(null);
                    return;
                }

                // Each set restarts the timer; only the last value within the window reaches the
                // callback.
                _delayedSetter.Restart(null);
            }
        }

        private void OnSetValue(object obj)
        {
            // context will be null when WPF is executed without a dispatcher (the app was only half-complete and runs *without* App classes),
            // or when WPF test-er launches controls, without executing the app.
            SendOrPostCallback invoker = _ =>
            {
                Trace.WriteLine($"{DateTime.Now:HH:mm:ss.ffff}: Callback invokation with: {_value}");

                _onSetValueCallback?.Invoke(_value);
                return;
            };

            // Already on the creating thread, or no context to marshal through, so the callback
            // runs directly.
            if (Thread.CurrentThread == _mainThread || _context == null)
            {
                invoker(obj);
                return;
            }

            // the synchronization context marshals the invoker to the UI thread
            _context.Send(invoker, obj);
        }
    }
}
