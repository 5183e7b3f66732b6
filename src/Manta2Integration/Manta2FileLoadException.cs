/*
 * Serializable ApplicationException subclass with the usual parameterless, message,
 * message-plus-inner and deserialization constructors, carrying nothing beyond message and inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace Manta2Integration
{
    [Serializable()]
    public class Manta2FileLoadException : ApplicationException
    {
        public Manta2FileLoadException() { }
        public Manta2FileLoadException(string message) : base(message) { }
        public Manta2FileLoadException(string message, Exception inner) : base(message, inner) { }
        protected Manta2FileLoadException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
