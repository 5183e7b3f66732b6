/*
 * Thrown by XmlGateway.Read when a certificate file cannot be parsed or lacks one of its required
 * elements.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.DataCertification.Common.Exceptions
{
    public class CertificateFileCorruptedException : Exception
    {
        #region Constructor
        public CertificateFileCorruptedException()
        {
        }


        public CertificateFileCorruptedException(string message) : base(message)
        {
        }


        /// <summary>
        /// The message is built with string.Format, so a format string with more placeholders than
        /// args throws FormatException.
        /// </summary>
        public CertificateFileCorruptedException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }


        public CertificateFileCorruptedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        public CertificateFileCorruptedException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }


        /// <summary>
        /// This serialization constructor lets the exception be rebuilt from serialized state.
        /// </summary>
        protected CertificateFileCorruptedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
