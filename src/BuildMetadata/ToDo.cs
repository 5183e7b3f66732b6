/*
 * Holds fixed build data: a read-only release date, a marker attribute that takes one string, and
 * string constants used for third-party license registration.
 */
using System;

namespace BuildMetadata {
    internal static class BuildDate {
        /// <summary>
        /// This is static readonly rather than const because C# does not allow a DateTime to be
        /// declared const.
        /// </summary>
        public readonly static System.DateTime ReleaseDate = new System.DateTime(2024, 06, 27);
    }

    internal class AssemblyInfoAttribute : Attribute {
        #pragma warning disable IDE0060 // Remove unused parameter...
        /// <summary>
        /// The string argument is not stored in any field or property.
        /// </summary>
        public AssemblyInfoAttribute(string str) { }
    }
}

namespace NormeRex.Licenses {
    public static class License {
        public const string Syncfusion = "SYNCFUSION_LICENSE_KEY_PLACEHOLDER";

        public const string PatagamesPdf = "PATAGAMES_PDF_LICENSE_KEY_PLACEHOLDER";

        /// <summary>
        /// A verbatim string keeps the XML's line breaks and indentation exactly as written.
        /// </summary>
        public const string SciChart = @"<LicenseContract>
  <Customer>Example Company Ltd.</Customer>
  <OrderId>ORDER_ID_PLACEHOLDER</OrderId>
  <LicenseCount>3</LicenseCount>
  <IsTrialLicense>false</IsTrialLicense>
  <SupportExpires>12/21/2019 00:00:00</SupportExpires>
  <ProductCode>SC-WPF-2D-PRO</ProductCode>
  <KeyCode>SCICHART_KEY_CODE_PLACEHOLDER</KeyCode>
</LicenseContract>";
    }
}
