/*
 * Exception reporting a missing required component, identified by a ProgId together with a list of
 * validation error texts. Both values live in readonly fields set by the two detailed
 * constructors, are exposed through getters, and round-trip through serialization under the keys
 * "ProgId" and "ValidationErrors".
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import
{
    [Serializable()]
    public class RequiredComponentMissingException : Exception
    {
        private readonly String _progId;
        /// <summary>
        /// Holds the caller's list reference, so later changes to that list show through
        /// ValidationErrors.
        /// </summary>
        private readonly IList<String> _validationErrors;

        /// <summary>
        /// The first three constructors leave ProgId and ValidationErrors null.
        /// </summary>
        public RequiredComponentMissingException() : base() { }

        public RequiredComponentMissingException(String message) : base(message) { }

        public RequiredComponentMissingException(String message, Exception innerException) : base(message, innerException) { }

        public RequiredComponentMissingException(String message, String progId, IList<String> validationErrors) : base(message)
        {
            this._progId = progId;
            this._validationErrors = validationErrors;
        }

        public RequiredComponentMissingException(String message, String progId, IList<String> validationErrors, Exception innerException) : base(message, innerException)
        {
            this._progId = progId;
            this._validationErrors = validationErrors;
        }

        // This constructor is needed for serialization. 
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected RequiredComponentMissingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this._progId = info.GetString("ProgId");
            // The key and type must match what GetObjectData writes with AddValue.
            this._validationErrors = (IList<String>)info.GetValue("ValidationErrors", typeof(IList<String>));
        }

        public String ProgId
        {
            get { return _progId; }
        }

        public IList<String> ValidationErrors
        {
            get { return _validationErrors; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Values are added before the base call, and the key names must stay in step with the
            // serialization constructor.
            info.AddValue("ProgId", ProgId);
            info.AddValue("ValidationErrors", ValidationErrors, typeof(IList<String>));

            base.GetObjectData(info, context);
        }
    }
}
