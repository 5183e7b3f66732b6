/*
 * An exception subtype with no members of its own; its constructors pass message, inner exception
 * or serialization data straight to Exception, so callers can catch it separately from other
 * exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace NormeRex.Data.Helpers
{
    [Serializable]
    public class UserFriendlyMessageException : Exception
    {
        public UserFriendlyMessageException()
        {
        }

        public UserFriendlyMessageException(string message)
            : base(message)
        {
        }

        public UserFriendlyMessageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected UserFriendlyMessageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
