using NormeRex.PlugIns;

namespace NormeRex.Desktop.Shared
{
  /// <summary>
  /// Interface that allows for downstream applications to send a notification back to the library if something goes wrong with security
  /// license check
  /// </summary>
  public interface ISecurityLicenseValidation
  {
    /// <summary>
    /// Show a message about Security disabled because of potential security licence issue when security is enabled
    /// but Enhanced Security option not part of the license
    /// </summary>
    void NotifyEnhancedSecurityNotLicensed();
  }
}
