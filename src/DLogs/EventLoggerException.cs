using System;

namespace DLogs
{
    // The one copy that builds: EventLogAccess.cs, which also holds it, stays out of the build (its
    // event log name is a hidden text).
    [Serializable]
    public class EventLoggerException : Exception
    {
        public EventLoggerException()
            : base()
        { }
        public EventLoggerException(string message)
            : base(message)
        { }
        public EventLoggerException(string message, Exception inner)
            : base(message, inner)
        { }
        protected EventLoggerException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
