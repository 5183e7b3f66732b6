/*
 * Event payload with two flags telling handlers whether redo and undo are available; the
 * constructor takes the redo flag first, then undo.
 */
using System;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs
{
    internal class UndoRedoEventArgs : EventArgs
    {
        public bool IsRedoEnable { get; }
        public bool IsUndoEnable { get; }

        public UndoRedoEventArgs(bool isRedoEnable, bool isUndoEnable)
        {
            IsRedoEnable = isRedoEnable;
            IsUndoEnable = isUndoEnable;
        }
    }
}
