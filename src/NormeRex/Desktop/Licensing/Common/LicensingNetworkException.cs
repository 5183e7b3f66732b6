using System;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// Represents a Licensing network exception.
    /// </summary>
    public class LicensingNetworkException : Exception
    {
        /// <summary>
        /// Wraps network failures during licence checks so callers can tell them apart from
        /// validation failures. The inner exception is optional and defaults to null.
        /// </summary>
        public LicensingNetworkException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
