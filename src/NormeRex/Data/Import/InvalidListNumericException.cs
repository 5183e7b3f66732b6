/*
 * Thrown by ListNumericParser when list validation fails. Catching InvalidNumericException also
 * catches it.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class InvalidListNumericException : InvalidNumericException
    {
        public InvalidListNumericException(string message, Exception innerException = null) : base(message, innerException) { }
        public InvalidListNumericException(string message) : base(message) { }

        protected InvalidListNumericException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
