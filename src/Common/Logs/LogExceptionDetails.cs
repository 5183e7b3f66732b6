/*
 * Data-contract form of a log failure, giving its kind as InconsistentConfiguration or Undefined,
 * a message and the path of the file involved.
 */
using System.Runtime.Serialization;

namespace Common.Logs
{
    [DataContract]
    public class LogExceptionDetails
    {
        [DataMember]
        public LogExceptionType Type { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string FilePath { get; set; }
    }

    public enum LogExceptionType
    {
        [EnumMember]
        InconsistentConfiguration,
        [EnumMember]
        Undefined,
    }
}
