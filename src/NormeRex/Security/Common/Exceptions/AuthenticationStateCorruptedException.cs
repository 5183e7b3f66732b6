/*
 * Plain exception type that can be created with no message or with a caller-supplied message.
 */
using System;

namespace NormeRex.Security.Common.Exceptions
{
    public class AuthenticationStateCorruptedException : Exception
    {
        public AuthenticationStateCorruptedException()
        { }

        public AuthenticationStateCorruptedException(string message) : base(message)
        { }
    }
}
