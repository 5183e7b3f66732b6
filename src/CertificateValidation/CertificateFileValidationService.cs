/*
 * Checks one file path. The path is resolved into a certificate, and the factory picks a validator
 * by the certificate's method. That validator's verdict is wrapped in a ValidationResult, and each
 * step is written to the validation log. Any exception from these steps is caught in
 * TryValidateFile, where its message is logged and the result becomes invalid.
 */
namespace CertificateValidation;
using System;

using global::NormeRex.PlugIns;

internal class CertificateFileValidationService
{
    private readonly IDependencyContainer _container;
    private readonly CertificateResolver _certificateResolver;
    private readonly CertificateValidatorFactory _certificateValidatorFactory;
    private readonly ValidationLog _dataCertificationLogger;

    public CertificateFileValidationService(IDependencyContainer container)
    {
        if (container == null)
        {
            throw new ArgumentNullException(nameof(container));
        }

        _container = container;

        // The Container property reads _container, so the assignment above must come before these
        // resolves, or they would hit a null container.
        _certificateResolver = Container.Resolve<CertificateResolver>();
        _dataCertificationLogger = Container.Resolve<ValidationLog>();

        _certificateValidatorFactory = container.Resolve<CertificateValidatorFactory>();
    }

    private IDependencyContainer Container => _container;

    private CertificateResolver CertificateResolver => _certificateResolver;

    private CertificateValidatorFactory CertificateValidatorFactory => _certificateValidatorFactory;

    private ValidationLog DataCertificationLogger => _dataCertificationLogger;

    public ValidationResult TryValidateFile(
        string filePath,
        bool validateOrigin)
    {
        try
        {
            return new ValidationResult(
                ValidateFile(
                    filePath,
                    validateOrigin));
        }
        catch (Exception ex)
        {
            // The exception message is the only trace of the failure, since callers just see
            // false, as for a plain failed check.
            DataCertificationLogger.Add(ex.Message);
            return new ValidationResult(false);
        }
    }

    private bool ValidateFile(string filePath, bool validateOrigin)
    {
        DataCertificationLogger.Add($"File to validate: {filePath}");

        var vResolveResult = CertificateResolver.Resolve(filePath);
        // When resolution fails, no validator is chosen, and the resolver's message is logged in
        // place of a file path.
        if (!vResolveResult.IsSuccess)
        {
            DataCertificationLogger.Add(vResolveResult.ErrorMessage);
            return false;
        }

        var certificate = vResolveResult.Certificate;
        DataCertificationLogger.Add($"Certificate file: {certificate.FilePath}");

        var validator = CertificateValidatorFactory.ResolveValidator(certificate);
        return validator.Validate(certificate, validateOrigin);
    }
}
