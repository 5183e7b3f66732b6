/*
 * Serializable Exception subclass with the standard message, inner-exception and deserialization
 * constructors. It adds no data of its own, so only its type sets it apart for catch blocks.
 */
using System;
using MADMINLib;
using MASSDATALib;
using MHLDLib;
using DLogs;
using System.Runtime.Serialization;

namespace Manta2Integration
{
    [Serializable()]
    public class ReadingsRunEventSinkException : Exception
    {
        public ReadingsRunEventSinkException() { }
        public ReadingsRunEventSinkException(string message) : base(message) { }
        public ReadingsRunEventSinkException(string message, Exception inner) : base(message, inner) { }
        protected ReadingsRunEventSinkException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }

    }
}
