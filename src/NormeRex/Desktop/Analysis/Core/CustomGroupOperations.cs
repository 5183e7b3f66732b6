/*
 * Holds a custom button title and a custom group title, and passes the whole object to registered
 * observers whenever either title is set. Observers receive the current titles once when they
 * subscribe and again on each later change. Disposing the returned subscription takes an observer
 * off the shared list. Deriving from MarshalByRefObject lets callers in another application domain
 * use the instance by reference.
 */
using System.Collections.Generic;

using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Desktop.Analysis.Core
{
    public class CustomGroupOperations : System.MarshalByRefObject, ICustomGroupOperations, IObservable<ICustomNames>, ICustomNames
    {
        #region Fields

        private string _customButtonName;
        private string _customGroupName;

        // Registered observers
        private readonly List<IObserver<ICustomNames>> _observers = new List<IObserver<ICustomNames>>();

        #endregion
        #region Constructor

        public CustomGroupOperations()
        {
        }

        public string CustomButtonName
        {
            get { return _customButtonName; }
            private set { _customButtonName = value; }
        }

        public string CustomGroupName
        {
            get { return _customGroupName; }
            private set { _customGroupName = value; }
        }

        #endregion

        #region Methods (IOperations)

        public void SetCustomButtonTitle(string title)
        {
            CustomButtonName = title;
            NotifyObservers();
        }

        public void SetCustomGroupTitle(string title)
        {
            CustomGroupName = title;
            NotifyObservers();
        }

        #endregion

        #region Methods (Notification)

        private void NotifyObservers()
        {
            // Observers are told in subscription order, each receiving this instance, so they can
            // read both titles and not only the one that changed.
            foreach (IObserver<ICustomNames> observer in _observers)
                observer.OnChanged(this);
        }

        #region Implementation of IObservable

        public System.IDisposable Subscribe(IObserver<ICustomNames> observer)
        {
            // A repeat subscription is neither notified again nor added twice, yet it still gets
            // its own Subscription; disposing any one of these removes the observer.
            if (!_observers.Contains(observer))
            {
                observer.OnChanged(this);
                _observers.Add(observer);
            }

            return new Subscription(_observers, observer);
        }

        #endregion

        #region Subscription

        private class Subscription : System.MarshalByRefObject, System.IDisposable
        {
            private readonly List<IObserver<ICustomNames>> _observers;
            private readonly IObserver<ICustomNames> _observer;

            #region Constructor

            public Subscription(List<IObserver<ICustomNames>> observers, IObserver<ICustomNames> observer)
            {
                _observers = observers ?? throw new System.ArgumentNullException(nameof(observers));
                _observer = observer ?? throw new System.ArgumentNullException(nameof(observer));
            }

            #endregion

            public void Dispose()
            {
                // Disposing again after the observer has been removed finds nothing and does
                // nothing.
                if (_observers.Contains(_observer))
                    _observers.Remove(_observer);
            }
        }

        #endregion

        #endregion
    }
}
