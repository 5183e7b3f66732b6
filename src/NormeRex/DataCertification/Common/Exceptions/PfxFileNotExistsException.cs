/*
 * Thrown by DigitalSignature when the PFX resource cannot be found in the executing assembly.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.DataCertification.Common.Exceptions
{
    public class PfxFileNotExistsException : Exception
    {
        #region Constructor
        public PfxFileNotExistsException()
        {
        }


        public PfxFileNotExistsException(string message) : base(message)
        {
        }


        /// <summary>
        /// The message is built with string.Format from the format string and args.
        /// </summary>
        public PfxFileNotExistsException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }


        public PfxFileNotExistsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        /// <summary>
        /// This formats the message the same way and keeps innerException as the underlying cause.
        /// </summary>
        public PfxFileNotExistsException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }


        protected PfxFileNotExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
