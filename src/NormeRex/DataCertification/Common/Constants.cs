/*
 * Holds the certification method choices and the shared strings: the date format, the default
 * application ID, error message templates, the embedded key resource name and the extensions used
 * to name certificate files.
 */
namespace NormeRex.DataCertification.Common
{
    public enum CertificationMethod
    {
        HashSha256,
        HashSha256WithDigitalSignature,
        DigitalSignature
    }

    public static class Constants
    {
        #region Field
        public const string DateTimeFullFormat = @"MM/dd/yyyy hh:mm:ss tt";

        public const string DefaultApplicationId = "Primary Application ID";

        public const string ErrorMessageDataFileNotSpecified = @"Data file was not specified.";

        public const string ErrorMessagePrimaryIdentifierNotSpecified = @"Primary identifier was not specified.";

        /// <summary>
        /// The {0} placeholder is filled by string.Format with the data file path.
        /// </summary>
        public const string ErrorMessageDataFileNotExists = @"Data file ""{0}"" is not exists.";

        public const string ErrorMessageInvalidCertificationMethod = "Invalid certification method: {0}";

        /// <summary>
        /// DigitalSignature.GetPfxKeyData looks up the embedded resource by exactly this name.
        /// </summary>
        public const string ResourceNormeRexCryptKey = "NormeRex.DataCertification.Common.NormeRexCryptKey.pfx";

        /// <summary>
        /// XmlGateway.GetCertificateFileName appends this to the full data file path, so report.txt
        /// becomes report.txt.normerexcert.xml.
        /// </summary>
        public const string ExtensionNormeRexCertificateFile = @".normerexcert.xml";

        public const string ExtensionTextFile = @".txt";
        #endregion
    }
}
