using System;

namespace NormeRex.Security.SecurityManagement
{
    /// <summary>
    /// Exception type for security management failures. The inner-exception constructor keeps the
    /// underlying cause attached.
    /// </summary>
    public class SecurityManagerException : Exception
    {
        /// <summary>
        /// Constructor with a message
        /// </summary>
        /// <param name="message">Error message</param>
        public SecurityManagerException(string message) : base(message)
        { }

        /// <summary>
        /// Constructor used to create an exception based on some inner exception
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="innerException">Inner exception</param>
        public SecurityManagerException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
