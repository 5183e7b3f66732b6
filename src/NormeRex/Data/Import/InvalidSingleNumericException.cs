/*
 * Thrown by SingleNumericParser when the input is not exactly one number. Catching
 * InvalidNumericException also catches it.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class InvalidSingleNumericException : InvalidNumericException
    {
        public InvalidSingleNumericException(string message, Exception innerException = null) : base(message, innerException) { }
        public InvalidSingleNumericException(string message) : base(message) { }

        protected InvalidSingleNumericException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
