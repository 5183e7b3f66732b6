/*
 * Defines an Exception subclass whose only constructor takes a message, so no inner exception can
 * be attached.
 */
using System;

namespace NormeRex.Desktop.Security
{
    public class SecurityManagerLoadException : Exception
    {
        public SecurityManagerLoadException(string message) : base(message)
        {
        }
    }
}
