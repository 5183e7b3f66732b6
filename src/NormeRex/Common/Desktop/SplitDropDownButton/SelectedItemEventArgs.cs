/*
 * Carries the item involved in a SplitDropDownButton event; it is set once in the constructor and
 * may be null.
 */
using System;

namespace NormeRex.Common.Desktop.SplitDropDownButton
{
    public class SelectedItemEventArgs : EventArgs
    {
        private readonly object _item;

        public SelectedItemEventArgs(object item)
        {
            _item = item;
        }

        public object Item
        {
            get { return _item; }
        }
    }
}
