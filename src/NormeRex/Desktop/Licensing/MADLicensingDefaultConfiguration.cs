/*
 * Client licensing configuration built from literals equal to the product values in
 * LicensingConstants, plus the names taken from the supplied feature collection.
 */
using LicensingSupport;
using NormeRex.PlugIns.Licensing;
using System;

namespace NormeRex.Desktop.Licensing
{
  public class MADLicensingDefaultConfiguration : ClientLicensingConfiguration
  {
    public MADLicensingDefaultConfiguration (FeatureCollection collection)
      : base ("<PRODUCT_ID>", "NormeRex Desktop", collection.GetFeatureNames (), "http://labsoftware-licensing.example/", "l/", "LicensingWebService.asmx/", "<LICENSE_VERIFICATION_KEY>")
    {
      // Turns off subscription activation and passes the release date from ReleaseInfo to the base
      // configuration.
      this.IsSubscriptionActivationAllowed = false;
      this.ReleaseDate = new DateTime?(ReleaseInfo.ReleaseDate);
    }
  }
}
