/*
 * An exception carrying a message and an optional inner exception, which defaults to null.
 */
using System;

namespace NormeRex
{
    public class ApplicationUserMessageException : Exception
    {
        public ApplicationUserMessageException(string message, Exception innerException =null) : base(message, innerException)
        {
        }
    }
}
