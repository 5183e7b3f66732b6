/*
 * Exception type holding a message and an optional inner exception, which can be rebuilt from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.ImportMethods
{
    [Serializable]
    public class ListDataException : Exception
    {
        public ListDataException(string message, Exception innerException = null)
       : base(message, innerException)
        {
        }

        /// <summary>
        /// Calls with only a message bind here, because C# prefers an overload that omits no
        /// default arguments.
        /// </summary>
        public ListDataException(string message)
       : base(message)
        {
        }

        protected ListDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
