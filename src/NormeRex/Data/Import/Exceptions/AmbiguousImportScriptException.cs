/*
 * Exception raised with the set of candidate import scripts when a choice among them is ambiguous.
 * The candidates travel through serialization under the key "ImportScriptFilePaths", which the
 * serialization constructor and GetObjectData must both use.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace NormeRex.Data.Import.Exceptions
{
    [Serializable()]
    public class AmbiguousImportScriptException : Exception
    {
        /// <summary>
        /// These three constructors leave ImportScriptFilePaths null.
        /// </summary>
        public AmbiguousImportScriptException() : base() { }

        public AmbiguousImportScriptException(String message) : base(message) { }

        public AmbiguousImportScriptException(String message, Exception innerException) : base(message, innerException) { }

        public AmbiguousImportScriptException(String message, ImportScriptData[] importScriptFilePaths) : base(message)
        {
            // Stores the caller's array reference as is.
            ImportScriptFilePaths = importScriptFilePaths;
        }

        public AmbiguousImportScriptException(String message, ImportScriptData[] importScriptFilePaths, Exception innerException) : base(message, innerException)
        {
            ImportScriptFilePaths = importScriptFilePaths;
        }

        // This constructor is needed for serialization. 
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected AmbiguousImportScriptException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key must match the one written in GetObjectData, or deserialization fails.
            ImportScriptFilePaths = (ImportScriptData[])info.GetValue("ImportScriptFilePaths", typeof(ImportScriptData[]));
        }

        public ImportScriptData[] ImportScriptFilePaths { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Adds the candidates before the base data so both are present in the same info.
            info.AddValue("ImportScriptFilePaths", ImportScriptFilePaths, typeof(ImportScriptData[]));

            base.GetObjectData(info, context);
        }
    }
}
