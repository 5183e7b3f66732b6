/*
 * Data-contract counterpart of UserLevel, with the same four members in the same order.
 * Description attributes give each member a spaced label.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace NormeRex.Security.Data.Models
{
    [DataContract]
    public enum UserLevel1
    {
        [EnumMember,Description("System Administrator")]SystemAdministrator,
        [EnumMember,Description("User Administrator")]UserAdministrator,
        [EnumMember,Description("User")]User,
        [EnumMember,Description("Guest")]Guest
    }
}
