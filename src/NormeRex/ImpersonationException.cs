/*
 * An exception derived from System.ApplicationException rather than Exception, offering three
 * constructors: empty, message only, and message with inner exception.
 */
using System;

namespace NormeRex
{
    public class ImpersonationException : System.ApplicationException
    {
        public ImpersonationException() { }
        public ImpersonationException(string message) : base(message) { }
        public ImpersonationException(string message,Exception innerException) : base(message,innerException) { }
    }
}
