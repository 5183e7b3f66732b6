/*
 * Declares an exception type that adds no state or behaviour of its own; each of its four
 * constructors passes its arguments unchanged to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace WPFPlateControl.Exceptions
{
    [Serializable]
    public class FileNotSavedException : Exception
    {
        #region Constructor
        public FileNotSavedException()
        {
        }

        public FileNotSavedException(string message)
            : base(message)
        {
        }

        public FileNotSavedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Called during deserialization to rebuild the exception from the stored data.
        /// </summary>
        protected FileNotSavedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
