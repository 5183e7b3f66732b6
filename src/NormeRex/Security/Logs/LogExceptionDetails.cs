/*
 * A data-contract record describing a log error by its type, message and file path.
 */
using System.Runtime.Serialization;

namespace NormeRex.Security.Logs
{
    /// <summary>
    /// Only members marked DataMember are serialized, so the three public properties are written
    /// and their backing fields are not.
    /// </summary>
    [DataContract]
    public class LogExceptionDetails
    {
        private LogExceptionType _type;

        private string _message;

        private string _filePath;

        [DataMember]
        public LogExceptionType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        [DataMember]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        [DataMember]
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }
    }
}
