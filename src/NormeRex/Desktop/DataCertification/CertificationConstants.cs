/*
 * Holds the identifier and certification method that both the certificate generator and the
 * certificate validator pass on unchanged.
 */
using NormeRex.DataCertification;

namespace NormeRex.Desktop.DataCertification
{
    public static class CertificationConstants
    {
        public const string PrimaryIdentifier = "DCAC0ED-6BFE-4E7C-A509-8F817D6AACDC";
        public const CertificationMethod Method = CertificationMethod.HashSha256WithDigitalSignature;
    }
}
