/*
 * Handles SHA256-method certificates by giving the certificate file path to SHA256HashValidator.
 * The validator's text result is turned into a message array, where null or empty means none and
 * anything else is the one entry.
 */
namespace CertificateValidation
{
    using global::NormeRex.DataCertification.HashAlgorithms;
    using global::NormeRex.PlugIns;

    internal class Sha256CertificateValidator : CertificateValidator
    {
        private readonly SHA256HashValidator _sha256HashValidator;

        public Sha256CertificateValidator(IDependencyContainer container) : base(container)
        {
            _sha256HashValidator = container.Resolve<SHA256HashValidator>();
        }

        /// <summary>
        /// Origin is not checked here, so validateOrigin goes unused below.
        /// </summary>
        protected override bool SupportsOriginValidation => false;

        private SHA256HashValidator Sha256HashValidator => _sha256HashValidator;

        protected override string[] GetValidationMessages(
            CertificateCandidate certificate,
            bool validateOrigin)
        {
            var vResult = Sha256HashValidator
                .ValidateCertificateFile(certificate.FilePath);
            if (!string.IsNullOrEmpty(vResult))
            {
                return new[] { vResult };
            }

            // Returns an empty array rather than null when there is no message.
            return new string[0];
        }
    }
}
