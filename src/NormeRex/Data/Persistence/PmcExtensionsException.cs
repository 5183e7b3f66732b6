/*
 * Defines the exception type for persistence errors, optionally wrapping the exception that caused
 * them.
 */
using System;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;

namespace NormeRex.Data.Persistence
{
    public class PmcExtensionsException : Exception
    {
        public PmcExtensionsException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
