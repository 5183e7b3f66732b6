/*
 * Keeps a list of observers and pushes values to them. Subscribe adds an observer once and returns
 * a disposable token. Disposing the token removes that observer from the same shared list. Track
 * calls OnChanged on each observer subscribed at the moment of the call.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.PlugIns
{
    public class Observable<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();

        public Observable()
        {
        }

        private List<IObserver<T>> Observers
        {
            get { return _observers; }
        }

        /// <summary>
        /// Subscribing the same observer twice adds it only once, yet each call returns its own
        /// token. Disposing any one of those tokens removes the single entry.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (!Observers.Contains(observer))
            {
                Observers.Add(observer);
            }
            return new Unsubscriber(Observers, observer);
        }

        /// <summary>
        /// Iterates a snapshot of the list, so a subscriber may dispose its token from inside
        /// OnChanged without disturbing the enumeration.
        /// </summary>
        public void Track(T updatedObject)
        {
            foreach (var observer in Observers.ToArray())
            {
                observer.OnChanged(updatedObject);
            }
        }

        /// <summary>
        /// Holds a reference to the owner's list, not a copy. Deriving from MarshalByRefObject
        /// means a token handed across an application domain boundary still acts on that list.
        /// </summary>
        private class Unsubscriber : MarshalByRefObject, IDisposable
        {
            private readonly List<IObserver<T>> _observers;
            private readonly IObserver<T> _observer;


            public Unsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
            {
                _observers = observers;
                _observer = observer;
            }

            private List<IObserver<T>> Observers
            {
                get { return _observers; }
            }

            private IObserver<T> Observer
            {
                get { return _observer; }
            }

            /// <summary>
            /// Safe to call repeatedly: a second call finds the observer already gone and does
            /// nothing. A null observer is ignored.
            /// </summary>
            public void Dispose()
            {
                if (Observer != null)
                {
                    if (Observers.Contains(Observer))
                    {
                        var result = Observers.Remove(Observer);
                    }
                }
            }
        }
    }
}
