/*
 * Event data that carries an editor control error message, set once when the object is
 * constructed.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
    public class EditorControlErrorEventArgs : EventArgs
    {
        public EditorControlErrorEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }
}
