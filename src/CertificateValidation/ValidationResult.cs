/*
 * Immutable holder for the boolean verdict returned by TryValidateFile.
 */
namespace CertificateValidation;

internal class ValidationResult
{
    private readonly bool _isValid;

    public ValidationResult(bool isValid)
    {
        _isValid = isValid;
    }

    public bool IsValid => _isValid;
}
