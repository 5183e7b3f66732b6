/*
 * Exception that can carry the id of a report and keeps it through serialization: the streaming
 * constructor reads ReportId back under the same key that GetObjectData writes, so the two must
 * stay in step. Constructors without a report id leave ReportId null.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NormeRex.Data
{
    [Serializable]
    public class ReportImageSizeException : Exception, ISerializable
    {
        public ReportImageSizeException()
        { }

        public ReportImageSizeException(string message)
            : base(message)
        { }

        public ReportImageSizeException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public ReportImageSizeException(string message, string reportId)
            : base(message)
        {
            ReportId = reportId;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public ReportImageSizeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // GetString throws a SerializationException if the data holds no ReportId entry.
            ReportId = info.GetString("ReportId");
        }

        public string ReportId { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(
            SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            info.AddValue("ReportId", ReportId);
            // The base call adds the message and the rest of the Exception state.
            base.GetObjectData(info, context);
        }
    }
}
