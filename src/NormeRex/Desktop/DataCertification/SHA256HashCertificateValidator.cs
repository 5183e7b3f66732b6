/*
 * Gives the hash-based base validator a SHA256HashValidator, so its validation and
 * certificate-path lookups use SHA-256.
 */
using NormeRex.DataCertification.HashAlgorithms;
using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.DataCertification
{
    public class SHA256HashCertificateValidator : HashCertificateValidator
    {
        public SHA256HashCertificateValidator(IProtectedFileOperations fileOperations) : base(fileOperations) { }

        protected override HashValidatorBase GetHashValidator()
        {
            // Called at most once per instance, through the base class's lazy holder.
            return new SHA256HashValidator();
        }
    }
}
