/*
 * Plain exception type with a message-only constructor and one that also wraps an inner exception.
 */
using System;

namespace NormeRex.Security.Common.Exceptions
{
    public class AuthenticationServiceCallException : Exception
    {
        public AuthenticationServiceCallException(string message) : base(message)
        { }

        public AuthenticationServiceCallException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
