/*
 * Finds the single certificate file that belongs to a data file. Resolve builds one candidate per
 * naming scheme and keeps those whose path exists on disk. There are two desktop names, current
 * and legacy, plus one each from the Nivo and SHA-256 validators. Resolve returns success only
 * when exactly one candidate remains. The gateway and the two validators are used here only to
 * compute the expected certificate paths.
 */
using System;
using System.IO;
using System.Linq;
using NormeRex.DataCertification.Gateways;
using NormeRex.DataCertification.HashAlgorithms;
using NormeRex.PlugIns.Interfaces;

namespace CertificateValidation
{
    internal class CertificateResolver
    {
        private readonly IXmlGateway _xmlGateway;
        private readonly NivoHashValidator _nivoValidator;
        private readonly SHA256HashValidator _sha256HashValidator;

        public CertificateResolver(IXmlGateway xmlGateway, NivoHashValidator nivoValidator,
            SHA256HashValidator sha256HashValidator)
        {
            _xmlGateway = xmlGateway;
            _nivoValidator = nivoValidator;
            _sha256HashValidator = sha256HashValidator;
        }

        private IXmlGateway XmlGateway => _xmlGateway;

        private NivoHashValidator NivoValidator => _nivoValidator;

        private SHA256HashValidator Sha256HashValidator => _sha256HashValidator;

        public CertificateLookupResult Resolve(string originalFilePath)
        {
            // All four paths are computed up front, even though at most one may be accepted. Their
            // order decides nothing, because more than one match is rejected.
            var certificates = new[]
            {
                CreateCertificateForFilename(originalFilePath),
                CreateCertificateForFilenameLegacy(originalFilePath),
                CreateCertificateForNivoFilename(originalFilePath),
                CreateCertificateForSha256Filename(originalFilePath)
            };

            // Existence is checked on disk at call time, so the result can differ between calls as
            // certificate files appear or are removed.
            var existingCertificates = certificates.Where(c => File.Exists(c.FilePath)).ToArray();

            // Two or more matches fail instead of picking one. For example, a file with both the
            // current and the legacy desktop certificate present gives this failure.
            if (existingCertificates.Count() > 1)
                return CertificateLookupResult.Failure(
                    "More than one certificate file was found. The validation has failed due to ambiguity.");

            if (!existingCertificates.Any())
                return CertificateLookupResult.Failure("No certificate file found.");

            // Exactly one candidate is left at this point.
            return CertificateLookupResult.Success(existingCertificates.First());
        }

        /// <summary>
        /// Both the current and the legacy crypto file names map to the NormeRex Desktop method.
        /// </summary>
        private CertificateCandidate CreateCertificateForFilename(string originalFilePath)
        {
            return new CertificateCandidate(originalFilePath, XmlGateway.GetCertificateFileName(originalFilePath),
                DataCertificationMethod.NormeRexDesktop);
        }

        private CertificateCandidate CreateCertificateForFilenameLegacy(string originalFilePath)
        {
            return new CertificateCandidate(originalFilePath, XmlGateway.GetCertificateFileNameLegacy(originalFilePath),
                DataCertificationMethod.NormeRexDesktop);
        }

        private CertificateCandidate CreateCertificateForNivoFilename(string originalFilePath)
        {
            return new CertificateCandidate(originalFilePath, NivoValidator.GetCertificateFilePath(originalFilePath),
                DataCertificationMethod.Nivo);
        }

        private CertificateCandidate CreateCertificateForSha256Filename(string originalFilePath)
        {
            return new CertificateCandidate(originalFilePath, Sha256HashValidator.GetCertificateFilePath(originalFilePath),
                DataCertificationMethod.SHA256);
        }
    }
}
