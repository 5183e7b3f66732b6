/*
 * Exception whose message always says the object was not initialised.
 */
using System;

namespace NormeRex.Security.Common.Exceptions
{
    public class ObjectNotInitialisedException : Exception
    {
        public ObjectNotInitialisedException() : base("The object was not initialised")
        {}
    }
}
