/*
 * Defines the exception type for a file that was not saved; the four constructors pass their
 * arguments straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Desktop.PlateControl.Exceptions
{
    [Serializable()]
    public class FileNotSavedException : Exception
    {
        public FileNotSavedException() : base() { }
        public FileNotSavedException(string message) : base(message) { }
        public FileNotSavedException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Lets the exception be rebuilt from serialized data, which the Serializable attribute
        /// requires.
        /// </summary>
        protected FileNotSavedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
