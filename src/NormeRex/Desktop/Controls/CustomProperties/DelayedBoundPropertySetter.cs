/*
 * Holds a value written by the UI and hands it to a callback after a delay. Reads go to the
 * provider while no write is pending. A write marks the value pending and restarts the delay
 * engine. Its Elapsed event calls OnSetValue, which runs the callback on the thread that built the
 * instance and then clears the pending state. With no SynchronizationContext, the callback runs at
 * once.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace NormeRex.Desktop.Controls.CustomProperties;

public class DelayedBoundPropertySetter<T>
{
    private readonly Func<T> _valueProvider;
    private readonly Action<T>? _onSetValueCallback;
    private readonly DelayOperationEngine _delayedSetter = new DelayOperationEngine(300);
    /// <summary>
    /// Captured at construction; OnSetValue sends the callback to this thread's Dispatcher.
    /// </summary>
    private readonly Thread _mainThread = Thread.CurrentThread;
    private T _value;
    /// <summary>
    /// True means no write is pending and the getter reads the provider. For example, after setting
    /// 5, reads return 5 even if the provider still gives 3, until the callback has run.
    /// </summary>
    private bool _valuePersisted = true;
    
    public DelayedBoundPropertySetter(Func<T> valueProvider, Action<T>? onSetValueCallback)
    {
        _valueProvider = valueProvider ?? throw new ArgumentNullException(nameof(valueProvider));
        _value = _valueProvider();
        _onSetValueCallback = onSetValueCallback ?? throw new ArgumentNullException(nameof(onSetValueCallback));
        _delayedSetter.Elapsed += OnSetValue;
    }

    public T Value
    {
        get
        {
            if (_valuePersisted)
            {
                _value = _valueProvider();
            }
            return _value;
        }
        set
        {
            _valuePersisted = false;
            _value = value;
            Trace.WriteLine($"{DateTime.Now:HH:mm:ss.ffff}: Property updated with: {value}");

            // With no synchronization context there is no delay, so the callback runs within the
            // setter.
            if (SynchronizationContext.Current == null)
            {
                // We are in test mode
                OnSetValue(null);
            }
            else
            {
                _delayedSetter.Restart();
            }
        }
    }

    private void OnSetValue(object? obj)
    {
        void Setter()
        {
            Trace.WriteLine($"{DateTime.Now:HH:mm:ss.ffff}: Callback invokation with: {_value}");
            _onSetValueCallback?.Invoke(_value);
        }

        try
        {
            // Elapsed may fire on another thread. Dispatcher.FromThread can return null, in which
            // case the callback is skipped but the flag is still reset.
            if (Thread.CurrentThread == _mainThread)
            {
                Setter();
            }
            else
            {
                var dispatcher = Dispatcher.FromThread(_mainThread);
                dispatcher?.Invoke(Setter);
            }
        }
        finally
        {
            // Reset in finally, so the getter goes back to the provider even if the callback
            // throws.
            _valuePersisted = true;
        }
    }
}
