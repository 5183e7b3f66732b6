using System;

namespace QuavaRia
{
    /// <summary>
    /// Raised when a parsed string holds a character where none of its kind may stand.
    /// </summary>
    public class UnexpectedCharacterException : Exception
    {
        public UnexpectedCharacterException(string message) : base(message)
        {
        }
    }
}
