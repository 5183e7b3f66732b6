/*
 * Builds a certificate file for a data file. After the base class checks the inputs, it resolves a
 * hashing strategy for the chosen method and reads the file's certification data together with
 * three metadata entries. CertificateHasher hashes every field, and the hex results are written as
 * a Certificate through the base class's XML gateway. The written file is then hidden when the
 * registry gateway's setting asks for it. Any failure after validation is logged and rethrown
 * unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using NormeRex.DataCertification;
using NormeRex.DataCertification.Exceptions;
using NormeRex.DataCertification.Gateways;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace App.Certification
{
    /// <summary>
    /// Generator class.
    /// </summary>
    internal class CertificateGenerator : FileProcessor, IGenerator
    {
        private readonly IFileGateway fileGateway;
        private readonly IRegistryGateway registryGateway;
        private readonly ILog log;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateGenerator"/> class.
        /// </summary>
        /// <param name="container">The dependency injection container.</param>
        internal CertificateGenerator(IDependencyContainer container)
            : base(container)
        {
            // The base constructor has already thrown ArgumentNullException for a null container,
            // so these resolves always run against a real container.
            log = container.Resolve<ILog>();
            fileGateway = container.Resolve<IFileGateway>();
            registryGateway = container.Resolve<IRegistryGateway>();

            X509CertificateKeys certificateKeys = container.Resolve<X509CertificateKeys>();
        }

        /// <summary>
        /// Gets the file gateway.
        /// </summary>
        private IFileGateway FileGateway
        {
            get { return fileGateway; }
        }

        /// <summary>
        /// Gets the registry gateway.
        /// </summary>
        private IRegistryGateway RegistryGateway
        {
            get { return registryGateway; }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        private ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Creates the certificate file.
        /// </summary>
        /// <param name="dataFilePath">The path to the data file.</param>
        /// <param name="primaryIdentifier">The primary identifier.</param>
        /// <param name="certificationMethod">The certification method.</param>
        /// <param name="pcFingerPrint">The model and serial number of the computer.</param>
        /// <exception cref="PfxFileNotExistsException"></exception>
        public void GenerateCertificateFile(string dataFilePath, string primaryIdentifier,
                                            CertificationMethod certificationMethod, string pcFingerPrint)
        {
            Log.Info("Creating certificate.", DefaultException.NoException);
            Log.Debug("dataFilePath: " + dataFilePath + "\n primaryIdentifier: " + primaryIdentifier + "\n " +
                      string.Format(
                          "method: {0}\n pcFingerPrint: {1}", certificationMethod, pcFingerPrint),
                      DefaultException.NoException);

            // Validation runs outside the try block. An empty path, a missing file, an empty
            // identifier or an unknown method therefore throws without the "Certificate creation
            // failed" line; the base class logs those cases as fatal instead.
            ValidateInputs(dataFilePath, primaryIdentifier, certificationMethod);

            try
            {
                // ValidateInputs has already limited the method to DigitalSignature, HashSha256 or
                // HashSha256WithDigitalSignature, so only those three values reach the resolver.
                ICertificationStrategy cryptographicHashFunction =
                    CryptographicHashFunctionProvider.ResolveStrategy(certificationMethod);

                GenerateCertificate(cryptographicHashFunction, dataFilePath, primaryIdentifier, pcFingerPrint);
            }
            catch
            {
                // The bare catch logs every failure at info level. The bare throw then rethrows
                // the same exception with its stack trace, so the success message below is reached
                // only when nothing threw.
                Log.Info("Certificate creation failed.", DefaultException.NoException);
                throw;
            }

            Log.Info("Certificate created successfully.", DefaultException.NoException);
        }

        /// <summary>
        /// Generates the certificate.
        /// </summary>
        /// <param name="cryptographicHashFunction">The certification strategy.</param>
        /// <param name="dataFilePath">The data file path.</param>
        /// <param name="primaryIdentifier">The primary identifier.</param>
        /// <param name="pcFingerPrint">The personal computer finger print.</param>
        private void GenerateCertificate(ICertificationStrategy cryptographicHashFunction, string dataFilePath,
                                         string primaryIdentifier, string pcFingerPrint)
        {
            string savedFilePath = CreateCertificate(cryptographicHashFunction, dataFilePath, primaryIdentifier,
                                                     pcFingerPrint);

            // Hiding runs only after the file is written, and it uses the path returned by the
            // writer. If hiding throws, the certificate stays on disk and the exception still
            // passes through the catch in GenerateCertificateFile.
            if (RegistryGateway.LoadHideCertificateFiles())
            {
                FileGateway.HideFile(savedFilePath);
            }
        }

        /// <summary>
        /// Creates the certificate file.
        /// </summary>
        /// <param name="cryptographicHashFunction">The certification strategy.</param>
        /// <param name="dataFilePath">The data file path.</param>
        /// <param name="primaryIdentifier">The primary identifier.</param>
        /// <param name="pcFingerPrint">The personal computer finger print.</param>
        /// <returns>The path to the certificate file.</returns>
        /// <exception cref="PfxFileNotExistsException"></exception>
        private string CreateCertificate(ICertificationStrategy cryptographicHashFunction, string dataFilePath,
                                         string primaryIdentifier, string pcFingerPrint)
        {
            // FullName turns a relative dataFilePath into an absolute path against the current
            // directory, and that absolute path is what the XML writer receives.
            var fileInfo = new FileInfo(dataFilePath);
            HashedCertificateData cryptographicHashedCertifiedFileData;

            try
            {
                // The metadata is built fresh for each certificate, so its DateTime entry records
                // when this call ran, not when the data file changed.
                CertificateMetaData[] dataCertificateMetaData = Create3CertificateMetaData();

                CertifiedFileData certifiedFileData =
                    CertifiedFileReader.LoadFileCertificationData(dataFilePath, pcFingerPrint, primaryIdentifier,
                                                                  dataCertificateMetaData);

                var certificateFactory = new CertificateHasher(cryptographicHashFunction);

                cryptographicHashedCertifiedFileData =
                    certificateFactory.HashCertifiedFile(certifiedFileData);
            }
            catch (PfxFileNotExistsException ex)
            {
                // Only PfxFileNotExistsException is logged at error level here. Other exceptions
                // skip this block and reach the caller's catch, and the rethrow keeps the
                // exception type callers may test for.
                Log.Error("CreateCertificateByCertificationMethod failed.", ex);
                throw;
            }

            // Each field receives BitConverter's hyphenated upper-case hex form. For example, hash
            // bytes 0x0A, 0xFF become "0A-FF". The metadata entries carry their hex in HexValue,
            // next to the plain Key and Value.
            var certificate = new Certificate
                {
                    FileData = cryptographicHashedCertifiedFileData.DataHex,
                    FileName = cryptographicHashedCertifiedFileData.FileNameHex,
                    FileCreationDateTime = cryptographicHashedCertifiedFileData.CreateDateTimeHex,
                    FileModifiedDateTime = cryptographicHashedCertifiedFileData.ModifyDateTimeHex,
                    PcFingerPrint = cryptographicHashedCertifiedFileData.PcFingerPrintHex,
                    Identifier = cryptographicHashedCertifiedFileData.IdentifierHex,
                    CertificateMetaData = cryptographicHashedCertifiedFileData.CertificateMetaDataHex
                };

            // The returned path is the one GenerateCertificate passes to HideFile.
            return XmlGateway.WriteCertificate(certificate, fileInfo.FullName);
        }

        /// <summary>
        /// Creates 3 certificate metaData.
        /// </summary>
        /// <returns>The certificate metaData.</returns>
        private static CertificateMetaData[] Create3CertificateMetaData()
        {
            // The three entries are fixed in the order Process, UserName, DateTime, and the hasher
            // keeps that order in its output.
            var metaData = new CertificateMetaData[3];

            metaData[0] = new CertificateMetaData
                {
                    Key = "Process",
                    Value = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name
                };

            metaData[1] = new CertificateMetaData
                {
                    Key = "UserName",
                    Value = WindowsIdentity.GetCurrent().Name
                };

            metaData[2] = new CertificateMetaData
                {
                    Key = "DateTime",
                    Value = DateTime.Now.ToUniversalTime().ToString("dd MMMM yyyy HH:mm")
                };
            return metaData;
        }
    }
}
