/*
 * Gives a child security view model a settable owner and forwards busy-indicator requests to it.
 * Without an owner, callers get a do-nothing disposable instead.
 */
using System;
using NormeRex.PlugIns;

namespace App.Archiving
{
    internal class SecurityChildViewModel : SecurityViewModelBase
    {
        private SecurityViewModelBase owner;

        public SecurityChildViewModel(IDependencyContainer container) 
            : base(container)
        {
        }

        private SecurityViewModelBase Owner { get { return owner;} set { owner = value;} }

        public void SetOwner(SecurityViewModelBase owner)
        {
            Owner = owner;
        }

        protected internal override IDisposable BeginBusy(string loadingMessage)
        {
            // A missing owner, or an owner that itself returns null, falls through to a no-op
            // indicator. That keeps every using block on the result safe from null.
            return (Owner != null ? Owner.BeginBusy(loadingMessage) : null)
                ?? new NullBusyIndicator();
        }

        private class NullBusyIndicator : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
