/*
 * Supplies the flag that NormeRexCertificateValidator reads once per validation request.
 */
namespace NormeRex.Desktop.DataCertification
{
    public interface ICertificateValidationSettings
    {
        bool IsLocalCertificateRequired { get; }
    }
}
