using System;

namespace QuavaRia
{
    /// <summary>
    /// Raised when an expected string is not found from the current position of the parsed text.
    /// </summary>
    public class StringNotFoundException : Exception
    {
        public StringNotFoundException(string message) : base(message)
        {
        }
    }
}
