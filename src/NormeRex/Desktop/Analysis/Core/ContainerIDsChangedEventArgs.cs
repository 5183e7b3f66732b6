/*
 * Carries the container IDs of a change event. The array is stored and returned as given, so the
 * sender and all handlers share the same instance.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    using System;

    public class ContainerIDsChangedEventArgs : EventArgs
    {
        private readonly string[] containerIDs;

        public ContainerIDsChangedEventArgs(string[] containerIDs)
        {
            this.containerIDs = containerIDs;
        }

        public string[] ContainerIDs
        {
            get { return this.containerIDs; }
        }
    }
}
