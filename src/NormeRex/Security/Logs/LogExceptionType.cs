/*
 * Enumerates log exception kinds as data-contract-serializable enum members.
 */
using System.Runtime.Serialization;

namespace NormeRex.Security.Logs
{
    public enum LogExceptionType
    {
        [EnumMember]
        InconsistentConfiguration,
        [EnumMember]
        Undefined,
    }
}
