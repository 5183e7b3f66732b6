/*
 * Reason codes carried with user state notifications across WCF. EnumMember puts each value into
 * the data contract. Renaming or removing a member can therefore break peers that still use the
 * older contract, because enum values travel by member name.
 */
using System.ServiceModel;
using System.Runtime.Serialization;

namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Indicates user state change reason
    /// </summary>
    [DataContract]
    public enum SessionChangedState
    {
        [EnumMember]SessionUnauthenticated,
        [EnumMember]LoggedInToSession,
        [EnumMember]SessionSuspended,
        [EnumMember]SessionResumed,
        [EnumMember]LoggedOutFromSession,
        [EnumMember]SessionAutoLogOutTimeOut,
        [EnumMember]LogInFailed,
        [EnumMember]ReAuthentication,
        [EnumMember]Locked,
        [EnumMember]Unlocked,
        [EnumMember]RemoteLogout,
        [EnumMember]LoggedOff,
        [EnumMember]None,
    };

}
