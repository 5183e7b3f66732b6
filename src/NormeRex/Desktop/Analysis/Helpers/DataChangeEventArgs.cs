/*
 * Event arguments carrying one read-only flag, set at construction, that marks a data change as
 * internal.
 */
using System;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class DataChangeEventArgs : EventArgs
    {
        private readonly bool _internalChanges;

        public DataChangeEventArgs(bool internalChanges)
        {
            _internalChanges = internalChanges;
        }

        public bool InternalChanges => _internalChanges;
    }
}
