/*
 * Serializable exception that carries only a message. The protected serialization constructor lets
 * it be rebuilt when it is serialized, for example across an application domain boundary.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.PlugIns.Scripts
{
    [Serializable]
    public class PropertyNotAvailableException : Exception
    {
        public PropertyNotAvailableException(string message) : base(message) { }

        protected PropertyNotAvailableException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
