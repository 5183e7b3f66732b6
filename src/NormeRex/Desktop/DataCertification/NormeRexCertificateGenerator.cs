/*
 * Writes a certificate file for a data file. GenerateCertificate hands the data file path to the
 * protected file operations' Execute, together with GenerateCertificateFile. That method calls the
 * injected generator with the shared identifier and method from CertificationConstants, plus the
 * PC fingerprint read from the registry gateway. NormeRexCertificateValidator reads the same
 * constants and the same fingerprint source, so validation sees the inputs used here.
 */
using System;
using NormeRex.DataCertification;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Desktop.DataCertification
{
    public class NormeRexCertificateGenerator : ICertificateGenerator
    {
        private readonly IGenerator _certificateGenerator;
        private readonly IRegistryGateway _registryGateway;
        private readonly IProtectedFileOperations _fileOperations;

        /// <summary>
        /// All three dependencies are required; a missing one throws ArgumentNullException at
        /// construction rather than later during generation.
        /// </summary>
        public NormeRexCertificateGenerator(IGenerator certificateGenerator, IRegistryGateway registryGateway, IProtectedFileOperations fileOperations)
        {
            _certificateGenerator = certificateGenerator ?? throw new ArgumentNullException(nameof(certificateGenerator));
            _registryGateway = registryGateway ?? throw new ArgumentNullException(nameof(registryGateway));
            _fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
        }

        private IGenerator CertificateGenerator => _certificateGenerator;

        private IRegistryGateway RegistryGateway => _registryGateway;

        private IProtectedFileOperations FileOperations => _fileOperations;

        public void GenerateCertificate(string dataFilePath)
        {
            FileOperations.Execute(GenerateCertificateFile, dataFilePath);
        }

        private void GenerateCertificateFile(string dataFilePath)
        {
            // The fingerprint is loaded afresh on every call rather than cached.
            CertificateGenerator.GenerateCertificateFile(dataFilePath, CertificationConstants.PrimaryIdentifier,
                CertificationConstants.Method, RegistryGateway.LoadPcFingerPrint());
        }
    }
}
