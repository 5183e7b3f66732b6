using System.ServiceModel;
using System.Runtime.Serialization;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Indicates type of control handle identified by the server to be returned
    /// to it by the client.
    /// </summary>
    [DataContract]
    public enum ControlHandle
    {
        /// <summary>
        /// Members are serialised by name across the WCF boundary, so renaming one breaks clients
        /// and services built against the old name.
        /// </summary>
        [EnumMember]RequestLogInUserSession,
        [EnumMember]LogInAnonymousSession,
        [EnumMember]RequestResumeUserSessionOnTimeOut,
        [EnumMember]LogOutSession,
        /// <summary>
        /// Server-initiated logout after inactivity, distinct from an explicit LogOutSession.
        /// </summary>
        [EnumMember]SessionTimeOutAutoLogOut
    };
}
