/*
 * Event payload wrapping one ChangeEditorAction from the undo/redo namespace, stored as passed and
 * exposed read-only so handlers can act on the change.
 */
using System;
using NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs
{
    internal class PropertyChangedActionEventArgs : EventArgs
    {
        public ChangeEditorAction ChangeEditorAction { get; }

        public PropertyChangedActionEventArgs(ChangeEditorAction changeEditorAction)
        {
            ChangeEditorAction = changeEditorAction;
        }
    }
}
