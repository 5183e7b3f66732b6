/*
 * Event payload pairing a fixed-or-not flag with a list of integer indexes; the list is stored as
 * passed, not copied.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs
{
    internal class NewSectionEventArgs : EventArgs
    {
        public bool IsFixed { get; }
        public List<int> Indexes { get; }

        public NewSectionEventArgs(bool isFixed, List<int> indexes)
        {
            IsFixed = isFixed;
            Indexes = indexes;
        }
    }
}
