using System.Runtime.Serialization;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// Enumerates the possible frequencies for the log where separate log files will be kept - one per period.
  /// </summary>
  [DataContract]
  public enum LogFileInitFrequency
  {
    /// <summary>
    /// EnumMember serialises these members by name, so renaming a member breaks stored values.
    /// </summary>
    [EnumMember]
    Day,
    [EnumMember]
    Week,
    [EnumMember]
    Month
  }
}
