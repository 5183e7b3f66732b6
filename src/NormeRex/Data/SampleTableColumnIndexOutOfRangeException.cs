/*
 * Exception carrying the id of the sample table involved: GetObjectData writes SampleTableId and
 * the serialization constructor reads it back under the key "SampleTableId". Only the two-string
 * constructor sets the id; the others leave it null, and a null id is stored and restored as null.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.Data
{
    [Serializable]
    public class SampleTableColumnIndexOutOfRangeException : Exception, ISerializable
    {
        public SampleTableColumnIndexOutOfRangeException()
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
            SampleTableId = sampleTableId;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public SampleTableColumnIndexOutOfRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Data from a stream without this entry makes GetString throw.
            SampleTableId = info.GetString("SampleTableId");
        }

        public string SampleTableId { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            info.AddValue("SampleTableId", SampleTableId);
            // The Exception's own fields are added after the id.
            base.GetObjectData(info, context);
        }
    }
}
