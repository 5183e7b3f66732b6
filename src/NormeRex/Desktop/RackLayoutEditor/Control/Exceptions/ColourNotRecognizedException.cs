/*
 * Exception whose overridden Message returns exactly the text passed to its constructor.
 */
using System;

namespace NormeRex.Desktop.RackLayoutEditor.Control.Exceptions
{
    internal class ColourNotRecognizedException : Exception
    {
        public override string Message { get; }

        public ColourNotRecognizedException(string message)
        {
            Message = message;
        }
    }
}
