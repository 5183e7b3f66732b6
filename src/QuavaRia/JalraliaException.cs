using System;

namespace QuavaRia
{
    /// <summary>
    /// Raised by the QuavaRia helpers when a call finds an unexpected state or input.
    /// </summary>
    public class JalraliaException : Exception
    {
        public JalraliaException(string message) : base(message)
        {
        }
    }
}
