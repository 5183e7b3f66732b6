/*
 * Holds a data file's path, the path where its certificate file is expected, and the certification
 * method that this certificate name implies. The resolver builds one of these for each naming
 * scheme, and none of the three values change after construction.
 */
using NormeRex.PlugIns.Interfaces;

namespace CertificateValidation
{
    internal class CertificateCandidate
    {
        private readonly string _originalFilePath;
        private readonly string _filePath;
        private readonly DataCertificationMethod _certificationMethod;

        public CertificateCandidate(string originalFilePath, string filePath, DataCertificationMethod certificationMethod)
        {
            _originalFilePath = originalFilePath;
            _filePath = filePath;
            _certificationMethod = certificationMethod;
        }
        
        public string OriginalFilePath => _originalFilePath;

        public string FilePath => _filePath;

        public DataCertificationMethod CertificationMethod => _certificationMethod;
    }
}
