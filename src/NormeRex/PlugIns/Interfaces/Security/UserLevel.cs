using System.ComponentModel;
using System.Runtime.Serialization;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// Enumerates the levels supported by the security system using a display name.
  /// </summary>
  [DataContract]
  public enum UserLevel
  {
    /// <summary>
    /// Description holds the display text. Declaration order gives the values 0 to 3, while data
    /// contract serialisation uses the names.
    /// </summary>
    [Description("System Administrator")]
    [EnumMember]
    SystemAdministrator,
    [Description("User Administrator")]
    [EnumMember]
    UserAdministrator,
    [Description("User")]
    [EnumMember]
    User,
    [Description("Guest")]
    [EnumMember]
    Guest
  }
}
