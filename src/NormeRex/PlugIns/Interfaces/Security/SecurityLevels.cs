using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
  /// <summary>
  /// Enumerates the flags used to represent security policing consoles options
  /// </summary>
  [Flags]
  public enum SecurityLevels
  {
    None = 0,
    SecurityAdministrator = 1,
    WindowsAdministrator = 2,
    /// <summary>
    /// This is the combination of the two flags above: 1 | 2 = 3.
    /// </summary>
    SecurityWindowsAdministrator = 3
  }
}
