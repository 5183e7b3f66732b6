/*
 * Defines the exception type for plate XML that is not in the expected format; the four
 * constructors pass their arguments straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Desktop.PlateControl.Exceptions
{
    [Serializable()]
    public class PlateXmlFormatException : Exception
    {
        public PlateXmlFormatException() : base() { }
        public PlateXmlFormatException(string message) : base(message) { }
        public PlateXmlFormatException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Lets the exception be rebuilt from serialized data, which the Serializable attribute
        /// requires.
        /// </summary>
        protected PlateXmlFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
