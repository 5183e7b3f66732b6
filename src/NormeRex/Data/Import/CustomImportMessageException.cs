/*
 * Exception that carries only a message and an optional inner exception. It keeps the
 * serialization constructor and GetObjectData override so it can be serialized like other import
 * exceptions.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class CustomImportMessageException : Exception
    {
        public CustomImportMessageException() : base() { }

        public CustomImportMessageException(String message) : base(message) { }

        public CustomImportMessageException(String message, Exception innerException) : base(message, innerException) { }

        // This constructor is needed for serialization. 
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected CustomImportMessageException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // There are no extra fields to store, so after the null check the whole state is
            // written by the base class.
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);
        }
    }
}
