/*
 * Handles Nivo-method certificates by passing only the certificate file path to NivoHashValidator.
 * A null or empty result means no messages, and any other text becomes the single message.
 */
namespace CertificateValidation
{
    using global::NormeRex.DataCertification.HashAlgorithms;
    using global::NormeRex.PlugIns;

    internal class NivoHashCertificateValidator : CertificateValidator
    {
        private readonly NivoHashValidator _nivoValidator;

        public NivoHashCertificateValidator(IDependencyContainer container) : base(container)
        {
            _nivoValidator = container.Resolve<NivoHashValidator>();
        }

        /// <summary>
        /// Origin checks are not offered, and the validateOrigin argument below is never read.
        /// </summary>
        protected override bool SupportsOriginValidation => false;

        private NivoHashValidator NivoValidator => _nivoValidator;

        protected override string[] GetValidationMessages(
            CertificateCandidate certificate,
            bool validateOrigin)
        {
            var vResult = NivoValidator
                .ValidateCertificateFile(certificate.FilePath);
            if (!string.IsNullOrEmpty(vResult))
            {
                return new[] { vResult };
            }

            // An empty array, not null, so callers can always read the length.
            return new string[0];
        }
    }
}
