/*
 * An immutable ILicenseStatus whose three values are fixed at construction. The operator's
 * Validate method builds it for each of its outcomes.
 */
namespace LicensingSupport
{
  using NormeRex.PlugIns.Licensing;

  internal class LicenseStatus : ILicenseStatus
  {
    private readonly bool isValid;
    private readonly bool isSupportExpired;
    private readonly string errorMessage;

    /// <summary>
    /// Callers that pass only validity get a status that is not support-expired and has no message.
    /// </summary>
    public LicenseStatus (
      bool isValid,
      bool isSupportExpired = false,
      string errorMessage = null)
    {
      this.isValid = isValid;
      this.isSupportExpired = isSupportExpired;
      this.errorMessage = errorMessage;
    }

    public bool IsValid
    {
      get
      {
        return this.isValid;
      }
    }

    public bool IsSupportExpired
    {
      get
      {
        return this.isSupportExpired;
      }
    }

    public string ErrorMessage
    {
      get
      {
        return this.errorMessage;
      }
    }
  }
}
