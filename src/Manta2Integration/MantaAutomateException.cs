using System;


namespace Manta2Integration
    {
    /// <summary>
    /// Marked serializable so that, together with the protected constructor below, it can cross
    /// remoting boundaries.
    /// </summary>
    [Serializable()]
    public class MantaAutomateException : System.Exception
        {
        public MantaAutomateException() : base() { }
        public MantaAutomateException(string message) : base(message) { }
        public MantaAutomateException(string message, System.Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client.  
        protected MantaAutomateException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }
    }
