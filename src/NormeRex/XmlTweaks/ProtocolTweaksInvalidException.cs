/*
 * Exception type carrying a message and, optionally, the exception that caused it.
 */
using System;

namespace NormeRex.XmlTweaks
{
    public class ProtocolTweaksInvalidException : Exception
    {
        public ProtocolTweaksInvalidException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
