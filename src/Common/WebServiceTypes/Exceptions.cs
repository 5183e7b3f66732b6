/*
 * Defines data-contract types for reporting authentication failures over a web service: an enum
 * naming the kind of failure, and a details record that pairs that kind with a message.
 */
using System;
using System.Runtime.Serialization;

namespace Common.WebServiceTypes
{
    [DataContract]
    public enum ExceptionType
    {
        [EnumMember]
        UserAlreadyLoggedIn,
        [EnumMember]
        UserNotLoggedIn,
        [EnumMember]
        NotInitialised,
        [EnumMember]
        Unexpected
    }

    [DataContract]
    public class AuthenticationExceptionDetails
    {
        [DataMember]
        public ExceptionType Type { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
