/*
 * Presents one LicenseDetails record as both an ILicense and an ILicenseStatus. Every property
 * reads the wrapped details on each access, so the adapter shows whatever values the record holds
 * at that moment. The only derived value is IsSupportExpired, which comes from the record's
 * ErrorType.
 */
namespace LicensingSupport
{
  using NormeRex.Desktop.Licensing;
  using NormeRex.Desktop.Licensing.Common;
  using NormeRex.PlugIns.Licensing;
  using System;

  internal class LicenseAdapter : ILicense, ILicenseStatus
  {
    private readonly LicenseDetails details;

    /// <summary>
    /// Rejects a null record, so every later property read has details to delegate to.
    /// </summary>
    public LicenseAdapter (LicenseDetails details)
    {
      if (details == null)
        throw new ArgumentNullException ("details");
      this.details = details;
    }

    private LicenseDetails Details
    {
      get
      {
        return this.details;
      }
    }

    public string ApplicationName
    {
      get
      {
        return this.Details.ApplicationName;
      }
    }

    public int Features
    {
      get
      {
        return this.Details.Features;
      }
    }

    public string Email
    {
      get
      {
        return this.Details.Email;
      }
    }

    public string Serial
    {
      get
      {
        return this.Details.Serial;
      }
    }

    public DateTime? ActivationDate
    {
      get
      {
        return this.Details.ActivationDate;
      }
    }

    public DateTime? SupportEndDate
    {
      get
      {
        return this.Details.SupportEndDate;
      }
    }

    public DateTime? ExpirationDate
    {
      get
      {
        return this.Details.ExpirationDate;
      }
    }

    public int? UsageDays
    {
      get
      {
        return this.Details.UsageDays;
      }
    }

    public int UsageDaysLeft
    {
      get
      {
        return this.Details.UsageDaysLeft;
      }
    }

    public bool IsValid
    {
      get
      {
        return this.Details.IsValid;
      }
    }

    /// <summary>
    /// True only when the error type is exactly SupportExpired; any other error type, or none,
    /// reports false even when IsValid is false.
    /// </summary>
    public bool IsSupportExpired
    {
      get
      {
        return this.Details.ErrorType == ErrorType.SupportExpired;
      }
    }

    public string ErrorMessage
    {
      get
      {
        return this.Details.ErrorMessage;
      }
    }
  }
}
