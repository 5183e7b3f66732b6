/*
 * Base type for numeric validation failures, so callers can catch list and single numeric errors
 * together.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class InvalidNumericException : Exception
    {
        public InvalidNumericException(string message, Exception innerException = null) : base(message, innerException) { }
        public InvalidNumericException(string message) : base(message) { }

        protected InvalidNumericException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
