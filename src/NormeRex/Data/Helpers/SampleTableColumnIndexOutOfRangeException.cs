/*
 * An exception type that can carry a sample-table identifier and keep it across serialization.
 * GetObjectData writes the identifier under the "SampleTableId" key, and the serialization
 * constructor reads it back from that same key.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace NormeRex.Data.Helpers
{
    [Serializable]
    public class SampleTableColumnIndexOutOfRangeException : Exception, ISerializable
    {
        public SampleTableColumnIndexOutOfRangeException()
            : base()
        { }

        public SampleTableColumnIndexOutOfRangeException(string message)
            : base(message)
        { }

        public SampleTableColumnIndexOutOfRangeException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public SampleTableColumnIndexOutOfRangeException(string message, string sampleTableId)
            : base(message)
        {
            // Only this constructor sets SampleTableId; the other public constructors leave it
            // null.
            SampleTableId = sampleTableId;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        public SampleTableColumnIndexOutOfRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one GetObjectData writes, because GetString throws when the
            // key is missing.
            SampleTableId = info.GetString("SampleTableId");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("SampleTableId", SampleTableId);

            // Runs after the identifier is added, so the base class still stores its own message
            // and stack data.
            base.GetObjectData(info, context);
        }

        public string SampleTableId { get; private set; }
    }
}
