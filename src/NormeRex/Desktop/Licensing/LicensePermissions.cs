/*
 * Decides whether the current user may change the license, based on the security client's state
 * and the user's level.
 */
namespace NormeRex.Desktop.Licensing
{
  using NormeRex.Desktop.Security;
  using NormeRex.PlugIns.Licensing;
  using NormeRex.Security.Data.Models;
  using System;

  public class LicensePermissions : ILicensePermissions
  {
    private readonly ISecurityManagerClient security;

    public LicensePermissions (ISecurityManagerClient security)
    {
      if (security == null)
        throw new ArgumentNullException ("security");
      this.security = security;
    }

    private ISecurityManagerClient Security
    {
      get
      {
        return this.security;
      }
    }

    public bool CanModifyLicense
    {
      get
      {
        if (this.Security.IsEnabled)
        {
          UserLevel? userType = this.Security.UserType;
          UserLevel administrator = UserLevel.SystemAdministrator;
          // Requires a user level to be present and equal to SystemAdministrator. A null level
          // fails through HasValue, even if the enum's default value were SystemAdministrator.
          // When security is disabled, everyone is allowed.
          return userType.GetValueOrDefault () == administrator & userType.HasValue;
        }
        return true;
      }
    }
  }
}
