/*
 * Shared string values for licensing: the product identity, verification keys, the website and
 * licensing service addresses, and the paths of the service endpoints.
 */
namespace LicensingSupport
{
  static class LicensingConstants
  {
    public const string LicenseVerificationKey = "<LICENSE_VERIFICATION_KEY>";
    public const string LicenseServiceRoute = "l/";
    public const string ProductWebsiteUrl = "http://labsoftware-licensing.example/";
    public const string LicensingWebServicePath = "LicensingWebService.asmx/";
    public const string ProductId = "<PRODUCT_ID>";
    public const string ServiceVerificationKey = "<SERVICE_VERIFICATION_KEY>";
    public const string ManagementServicePath = "LicensingManagementService.svc/";
    public const string LicensingServiceBaseUrl = "https://licensing-service.example/";
    /// <summary>
    /// Holds the same path text as LicensingWebServicePath.
    /// </summary>
    public const string LegacyWebServicePath = "LicensingWebService.asmx/";
    public const string EmptyString = "";
    public const string ProductName = "NormeRex Desktop";
  }
}
