/*
 * Validates certificates made by the desktop method. It hands the original path, a fixed
 * identifier, the certificate file, the origin flag and the registry's machine fingerprint to
 * IValidator, and returns its messages as an array.
 */
namespace CertificateValidation
{
    using System;
    using System.Linq;

    using global::NormeRex.DataCertification;
    using global::NormeRex.DataCertification.Gateways;
    using global::NormeRex.PlugIns;
    using global::NormeRex.PlugIns.Logging;

    internal class CertificateFileValidator : CertificateValidator
    {
        private readonly IValidator _certificateValidator;
        private readonly IRegistryGateway _registryGateway;
        private readonly ILog _log;

        public CertificateFileValidator(IDependencyContainer container) : base(container)
        {
            _certificateValidator = container.Resolve<IValidator>();
            _registryGateway = container.Resolve<IRegistryGateway>();
            _log = container.Resolve<ILog>();
        }

        /// <summary>
        /// Unlike the Nivo and SHA-256 validators, this one declares that it can check origin.
        /// </summary>
        protected override bool SupportsOriginValidation => true;

        private IValidator CertificateValidator => _certificateValidator;

        private IRegistryGateway RegistryGateway => _registryGateway;

        private ILog Log => _log;

        protected override string[] GetValidationMessages(
            CertificateCandidate certificate,
            bool validateOrigin)
        {
            try
            {
                // This path always checks with the desktop certificate's method and the machine
                // fingerprint from the registry, whatever method the certificate names.
                return CertificateValidator.ValidateCertificateFile(
                    certificate.OriginalFilePath,
                    "DCAC0ED-6BFE-4E7C-A509-8F817D6AACDC",
                    certificate.FilePath,
                    CertificationMethod.HashSha256WithDigitalSignature,
                    validateOrigin,
                    RegistryGateway.LoadPcFingerPrint()).ToArray();
            }
            catch (Exception ex)
            {
                // Any exception, including one from loading the registry fingerprint, is logged
                // with its stack here. It then becomes a single failure message instead of
                // reaching the service's catch.
                Log.Error(
                    $"Error in file validation {certificate.OriginalFilePath}.",
                    ex);

                return new[] { $"Failed to validate the file: {ex.Message}" };
            }
        }
    }
}
