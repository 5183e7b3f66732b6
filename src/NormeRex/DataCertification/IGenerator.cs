/*
 * Contract for creating a certificate file for a data file with a given method and machine
 * fingerprint.
 */
namespace NormeRex.DataCertification
{
    public interface IGenerator
    {
        void GenerateCertificateFile(string dataFilePath, string primaryIdentifier,
            CertificationMethod certificationMethod, string pcFingerPrint);
    }
}
