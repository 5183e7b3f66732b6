/*
 * Event payload carrying one layout width value, set by the constructor and read-only afterwards.
 */
using System;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs
{
    internal class PreviewToggleEventArgs : EventArgs
    {
        public int LayoutWidth { get; }

        public PreviewToggleEventArgs(int layoutWidth)
        {
            LayoutWidth = layoutWidth;
        }
    }
}
