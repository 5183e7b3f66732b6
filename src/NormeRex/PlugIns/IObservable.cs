/*
 * Subscribing returns an IDisposable handle; the observer type is this namespace's IObserver, not
 * System's.
 */
using System;

namespace NormeRex.PlugIns
{
    public interface IObservable<out T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }
}
