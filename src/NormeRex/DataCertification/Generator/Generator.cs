/*
 * Builds a certificate file for a data file. GenerateCertificateFile first validates the path and
 * the primary identifier. It then has BeginCreateCertificate choose a helper by
 * CertificationMethod. Each helper feeds a HashGenerator the file's bytes, name, UTC creation and
 * last-write times, the PC fingerprint and the identifier. It then writes a Certificate built from
 * the generator's hex properties through XmlGateway, keyed by the data file's full path. The
 * resulting certificate file is hidden when the registry setting asks for it, and failures are
 * logged before being rethrown to the caller.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using NormeRex.DataCertification.Common.Exceptions;
using NormeRex.DataCertification.Common.Gateways;
using NormeRex.DataCertification.Logging;

namespace NormeRex.DataCertification.Generator
{
    using NormeRex.DataCertification.Common;
    /// <summary>
    /// Stateless entry point; every member is static and no data is kept between calls apart from
    /// the logger key below.
    /// </summary>
    public static class Generator
    {
        /// <summary>
        /// Resolves to the declaring type of the static initializer, so every Log.For call in this
        /// class logs under this class's type.
        /// </summary>
        private static readonly Type CurrentName = MethodBase.GetCurrentMethod().DeclaringType;

        /// <summary>
        /// Creates new certificate.
        /// </summary>
        /// <param name="dataFilePath">Path to file data.</param>
        /// <param name="primaryIdentifier">Primary identifier.</param>
        /// <param name="certificationMethod">Type of certification.</param>
        /// <param name="pcFingerPrint">PC fingerprint.</param>
        public static void GenerateCertificateFile(string dataFilePath, string primaryIdentifier, CertificationMethod certificationMethod, string pcFingerPrint)
        {
            var logger = Log.For(CurrentName);
            logger.Info("Creating certificate.");
            // Writes all four inputs, fingerprint and identifier included, at debug level before
            // any validation runs.
            logger.DebugFormat("dataFilePath: {0}\n primaryIdentifier: {1}\n method: {2}\n pcFingerPrint: {3}", dataFilePath, primaryIdentifier, certificationMethod, pcFingerPrint);

            // Checking - filename and identifier cannot be null (or empty).
            CheckDataFileNameAndIdentifier(dataFilePath, primaryIdentifier);

            // Validation sits outside this try, so a bad path or identifier logs only its own
            // Fatal message and not the failure line below.
            try
            {
                BeginCreateCertificate(dataFilePath, primaryIdentifier, certificationMethod, pcFingerPrint);
            }
            catch
            {
                logger.Info("Certificate creation failed.");
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }

            // Reached only when dispatch, hashing, writing and optional hiding all finished
            // without throwing.
            logger.Info("Certificate created successfully.");
        }

        /// <summary>
        /// Checks - filename and identifier cannot be null (or empty).
        /// </summary>
        /// <param name="dataFileName">Путь расположения файла.</param>
        /// <param name="identifier">Идентификатор.</param>
        private static void CheckDataFileNameAndIdentifier(string dataFileName, string identifier)
        {
            // The empty check runs before File.Exists, so an empty path gives an ArgumentException
            // rather than a FileNotFoundException.
            if (string.IsNullOrEmpty(dataFileName))
            {
                Log.For(CurrentName).FatalFormat("Data file was not specified.");
                throw new ArgumentException("Data file was not specified.");
            }

            // The identifier is checked after the file, so a missing file with an empty identifier
            // reports FileNotFoundException first.
            if (!File.Exists(dataFileName))
            {
                var message = string.Format("Data file \"{0}\" is not exists.", dataFileName);
                Log.For(CurrentName).Fatal(message);
                throw new FileNotFoundException(message);
            }

            if (string.IsNullOrEmpty(identifier))
            {
                Log.For(CurrentName).FatalFormat("Primary identifier was not specified.");
                throw new ArgumentException("Primary identifier was not specified.");
            }
        }

        private static void BeginCreateCertificate(string dataFile, string identifier, CertificationMethod method, string pcFingerPrint)
        {
            string result;
            // The mapping is HashSha256WithDigitalSignature to CreateSha256Certificate,
            // DigitalSignature to CreateHMACSHA256Certificate and HashSha256 to
            // CreateMd5Certificate. Each helper passes that same method on to HashGenerator.
            switch (method)
            {
                case CertificationMethod.HashSha256WithDigitalSignature:
                    result = CreateSha256Certificate(dataFile, identifier, pcFingerPrint);
                    break;
                    case CertificationMethod.DigitalSignature:
                    result = CreateHMACSHA256Certificate(dataFile, identifier, pcFingerPrint);
                    break;
                case CertificationMethod.HashSha256:
                    result = CreateMd5Certificate(dataFile, identifier, pcFingerPrint);
                    break;
                default:
                    var message = string.Format("Invalid certification method: {0}", method);
                    Log.For(CurrentName).Fatal(message);
                    // Any other enum value stops here, before any data is read or any certificate
                    // file is written.
                    throw new InvalidOperationException(message);
            }

            // Hide certificate file, if need.
            if (RegistryGateway.LoadHideCertificateFiles())
                FileGateway.HideFile(result);
        }

        /// <summary>
        /// Creates an certificate using MD5 hash.
        /// </summary>
        /// <param name="dataFile">Data file name.</param>
        /// <param name="identifier">Primary identifier.</param>
        /// <param name="pcFingerPrint">PC fingerprint.</param>
        /// <returns>Certificate file name.</returns>
        private static string CreateMd5Certificate(string dataFile, string identifier, string pcFingerPrint)
        {
            // Создаем объект данных файла.
            var dataFileInfo = new FileInfo(dataFile);

            // Создаем хэш.
            var hash = new HashGenerator(CertificationMethod.HashSha256)
                           {
                               Data = FileGateway.ReadFileData(dataFileInfo),
                               FileName = dataFileInfo.Name,
                               CreateDateTime = dataFileInfo.CreationTimeUtc,
                               ModifyDateTime = dataFileInfo.LastWriteTimeUtc,
                               PcFingerPrint = pcFingerPrint,
                               Identifier = identifier
                           };

            // Создаем сертификат.
            var certificateFile = XmlGateway.Write(
                new Certificate
                    {
                        FileData = hash.DataHex,
                        FileName = hash.FileNameHex,
                        CreateFileDateTime = hash.CreateDateTimeHex,
                        ModifyFileDateTime = hash.ModifyDateTimeHex,
                        PcFingerPrint = hash.PcFingerPrintHex,
                        Identifier = hash.IdentifierHex
                    },
                dataFileInfo.FullName);

            // The path returned by XmlGateway.Write is what BeginCreateCertificate later passes to
            // FileGateway.HideFile.
            return certificateFile;
        }

        /// <summary>
        /// Creates an certificate using SHA256 hash.
        /// </summary>
        /// <param name="dataFile">Data file name.</param>
        /// <param name="identifier">Primary identifier.</param>
        /// <param name="pcFingerPrint">PC fingerprint.</param>
        /// <returns>Certificate file name.</returns>
        private static string CreateSha256Certificate(string dataFile, string identifier, string pcFingerPrint)
        {
            // Создаем объект данных файла.
            var dataFileInfo = new FileInfo(dataFile);

            // Создаем хэш.
            HashGenerator hash;
            // The try covers reading the file and setting every generator property, but only
            // PfxFileNotExistsException is caught and logged here.
            try
            {
                // The whole file is read into memory through FileGateway.ReadFileData and assigned
                // along with the file metadata before any hex output is read below.
                hash = new HashGenerator(CertificationMethod.HashSha256WithDigitalSignature)
                           {
                               Data = FileGateway.ReadFileData(dataFileInfo),
                               FileName = dataFileInfo.Name,
                               CreateDateTime = dataFileInfo.CreationTimeUtc,
                               ModifyDateTime = dataFileInfo.LastWriteTimeUtc,
                               PcFingerPrint = pcFingerPrint,
                               Identifier = identifier
                           };
            }
            catch (PfxFileNotExistsException e)
            {
                Log.For(CurrentName).Error(e);
                // After being logged as an error here, the exception also reaches the outer catch
                // in GenerateCertificateFile, which logs the creation failure a second time.
                throw;
            }

            // Создаем сертификат.
            var certificateFile = XmlGateway.Write(
                new Certificate
                    {
                        FileData = hash.DataHex,
                        FileName = hash.FileNameHex,
                        CreateFileDateTime = hash.CreateDateTimeHex,
                        ModifyFileDateTime = hash.ModifyDateTimeHex,
                        PcFingerPrint = hash.PcFingerPrintHex,
                        Identifier = hash.IdentifierHex
                    },
                dataFileInfo.FullName);

            // Writing the certificate XML sits outside the try, so any exception it raises reaches
            // GenerateCertificateFile without being logged here.
            return certificateFile;
        }

        /// <summary>
        /// Creates an certificate using HMAC SHA256 hash.
        /// </summary>
        /// <param name="dataFile">Data file name.</param>
        /// <param name="identifier">Primary identifier.</param>
        /// <param name="pcFingerPrint">PC fingerprint.</param>
        /// <returns>Certificate file name.</returns>
        private static string CreateHMACSHA256Certificate(string dataFile, string identifier, string pcFingerPrint)
        {
            // Создаем объект данных файла.
            var dataFileInfo = new FileInfo(dataFile);

            // Создаем хэш.
            HashGenerator hash;
            // Mirrors the handling in CreateSha256Certificate: only the pfx-missing case is logged
            // before it propagates.
            try
            {
                // Uses DigitalSignature, the same method value that selected this helper in
                // BeginCreateCertificate.
                hash = new HashGenerator(CertificationMethod.DigitalSignature)
                {
                    Data = FileGateway.ReadFileData(dataFileInfo),
                    FileName = dataFileInfo.Name,
                    CreateDateTime = dataFileInfo.CreationTimeUtc,
                    ModifyDateTime = dataFileInfo.LastWriteTimeUtc,
                    PcFingerPrint = pcFingerPrint,
                    Identifier = identifier
                };
            }
            catch (PfxFileNotExistsException e)
            {
                // Logged once here and again as a failed creation by GenerateCertificateFile,
                // since the exception is rethrown unchanged.
                Log.For(CurrentName).Error(e);
                throw;
            }

            // Создаем сертификат.
            var certificateFile = XmlGateway.Write(
                new Certificate
                {
                    FileData = hash.DataHex,
                    FileName = hash.FileNameHex,
                    CreateFileDateTime = hash.CreateDateTimeHex,
                    ModifyFileDateTime = hash.ModifyDateTimeHex,
                    PcFingerPrint = hash.PcFingerPrintHex,
                    Identifier = hash.IdentifierHex
                },
                dataFileInfo.FullName);

            // Returns the certificate file name so the caller can apply the optional hiding step.
            return certificateFile;
        }
    }
}
