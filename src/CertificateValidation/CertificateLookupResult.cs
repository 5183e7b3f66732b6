/*
 * Holds the outcome of a certificate lookup: either a found candidate or an error message. It is
 * created only through the two static factories, because the constructor is private.
 */
namespace CertificateValidation
{
    internal class CertificateLookupResult
    {
        private readonly string _errorMessage;
        private readonly CertificateCandidate _certificate;

        private CertificateLookupResult(CertificateCandidate certificate = default, string errorMessage = default)
        {
            _certificate = certificate;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Success is judged by the message alone. Failure with a null or empty message therefore
        /// reports success, with a null Certificate.
        /// </summary>
        public bool IsSuccess => string.IsNullOrEmpty(ErrorMessage);

        public string ErrorMessage => _errorMessage;

        public CertificateCandidate Certificate => _certificate;

        public static CertificateLookupResult Failure(string errorMessage)
        {
            return new CertificateLookupResult(errorMessage: errorMessage);
        }

        public static CertificateLookupResult Success(CertificateCandidate certificate)
        {
            return new CertificateLookupResult(certificate);
        }
    }
}
