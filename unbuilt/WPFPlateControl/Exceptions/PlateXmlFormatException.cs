/*
 * Declares a second exception type built the same way: it has no fields, and its four constructors
 * forward straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace WPFPlateControl.Exceptions
{
    [Serializable]
    public class PlateXmlFormatException : Exception
    {
        #region Constructor
        public PlateXmlFormatException()
        {
        }

        public PlateXmlFormatException(string message)
            : base(message)
        {
        }

        public PlateXmlFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected constructor that the serialization runtime calls to restore the message and
        /// inner exception from info.
        /// </summary>
        protected PlateXmlFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
