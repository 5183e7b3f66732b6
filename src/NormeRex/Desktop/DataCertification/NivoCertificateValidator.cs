/*
 * Gives the hash-based base validator a NivoHashValidator, so its validation and certificate-path
 * lookups use that algorithm.
 */
using NormeRex.DataCertification.HashAlgorithms;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Desktop.DataCertification
{
    public class NivoCertificateValidator : HashCertificateValidator
    {
        public NivoCertificateValidator(IProtectedFileOperations fileOperations) : base(fileOperations) {}

        protected override HashValidatorBase GetHashValidator()
        {
            // Called at most once per instance, through the base class's lazy holder.
            return new NivoHashValidator();
        }
    }
}
