/*
 * Carries a message and an optional inner cause when a version switch fails.
 */
using System;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class VersionChangingException : Exception
    {
        public VersionChangingException(string message, Exception innerException = null) : base(message, innerException)
        {}
    }
}
