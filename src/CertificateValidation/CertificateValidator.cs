/*
 * Runs the validation steps shared by all certification methods. It logs the method in use and
 * refuses an origin-of-data check when the subclass cannot do one. It then asks the subclass for
 * error messages and treats any message as failure. Results go to the ValidationLog resolved from
 * the container, so callers read the outcome from both the return value and that log.
 */
using System;
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;

namespace CertificateValidation
{
    internal abstract class CertificateValidator : ICertificateValidator
    {
        private const string ValidationSuccessfulMessage = "The file was validated successfully against its certificate file.";
        private readonly ValidationLog _dataCertificationLogger;

        protected CertificateValidator(IDependencyContainer container)
        {
            _dataCertificationLogger = container.Resolve<ValidationLog>();
        }

        private ValidationLog DataCertificationLogger => _dataCertificationLogger;

        /// <summary>
        /// When this is false, a request for origin validation fails before the subclass is asked
        /// for any messages.
        /// </summary>
        protected abstract bool SupportsOriginValidation { get; }

        public bool Validate(CertificateCandidate certification, bool validateOriginOfData)
        {
            DataCertificationLogger.Add(
                $"{certification.CertificationMethod.GetDescription()} certification method is used.");
            if (validateOriginOfData)
            {
                if (!SupportsOriginValidation)
                {
                    DataCertificationLogger.Add(
                        $"{certification.CertificationMethod.GetDescription()} certification method does not support validation of origin of data.");
                    return false;
                }
            }
            
            // A null result from the subclass is turned into an empty array, so it counts as
            // success.
            var validationOutput = GetValidationMessages(certification, validateOriginOfData)?.ToArray() ??
                                   Array.Empty<string>();

            if (validationOutput != null)
            {
                if (validationOutput.Any())
                {
                    DataCertificationLogger.Add(validationOutput);
                    return false;
                }
            }

            DataCertificationLogger.Add(ValidationSuccessfulMessage);
            return true;
        }

        /// <summary>
        /// Return null or an empty array for success. Each string returned is logged as one error
        /// line.
        /// </summary>
        protected abstract string[] GetValidationMessages(CertificateCandidate certification,
            bool validateOriginOfData);
    }
}
