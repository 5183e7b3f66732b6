/*
 * Data contract holding a log exception's type, message and file path, so the three DataMember
 * properties serialize through DataContractSerializer.
 */
using System.Runtime.Serialization;

namespace NormeRex.Security.Common.Logs {
    [DataContract]
    public class LogExceptionDetails {
        public LogExceptionDetails() {
        }
        [DataMember]
        public LogExceptionType Type { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string FilePath { get; set; }
    }
}
