/*
 * Single-method contract through which the service gets a pass or fail verdict for a resolved
 * certificate.
 */
namespace CertificateValidation;
internal interface ICertificateValidator
{
    bool Validate(CertificateCandidate certificate, bool validateOrigin);
}
