/*
 * Distinct from System.IObservable: Subscribe returns an IDisposable, and observers get values
 * only through OnChanged.
 */
using System;

namespace NormeRex.Desktop.Controls.LayoutEditor.Observer
{
    public interface IObservable<out T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public interface IObserver<in T>
    {
        void OnChanged(T value);
    }
}
