/*
 * Checks a data file against a stored certificate file and returns the mismatches found as
 * ValidationErrorCode values, empty when everything matches. The public entry point rejects bad
 * arguments first, then Validate picks one of three check routines by certification method. Each
 * routine builds a HashGenerator from the data file's current bytes, name, UTC timestamps,
 * fingerprint and identifier, reads the stored certificate through XmlGateway, and compares field
 * by field, either as hex strings or by verifying signatures. A missing certificate, a corrupted
 * certificate or a missing PFX file is reported as a single code rather than thrown; other
 * exceptions are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NormeRex.DataCertification.Common.Cryptography;
using NormeRex.DataCertification.Common.Exceptions;
using NormeRex.DataCertification.Common.Gateways;
using NormeRex.DataCertification.Common.Util;
using NormeRex.DataCertification.Logging;
using NormeRex.DataCertification.Validator.Enums;

namespace NormeRex.DataCertification.Validator
{
    using NormeRex.DataCertification.Common;
    public static class Validator
    {
        /// <summary>
        /// Resolves to Validator itself through reflection and serves as the logger key for every
        /// log line in this class.
        /// </summary>
        private static readonly Type ClassType = MethodBase.GetCurrentMethod().DeclaringType;

        /// <summary>
        /// Returns codes in check order; an empty sequence means the data file matches the
        /// certificate. Argument errors throw before the try block, so they are logged only as
        /// Fatal by ValidateInputs, while anything thrown during validation is logged as Error and
        /// rethrown with its stack intact by the bare throw.
        /// </summary>
        public static IEnumerable<ValidationErrorCode> ValidateCertificateFile(string dataFilePath, string primaryIdentifier, string myAssayCertificatePath, CertificationMethod certificationMethod, bool checkIsFromThisPc, string pcFingerPrint)
        {
            Log.For(ClassType).Info("Validation of certificate.");
            Log.For(ClassType).DebugFormat("dataFilePath: {0}\n primaryIdentifier: {1}\n myAssayCertificatePath: {2}\n method: {3}\n checkIsFromThisPc: {4}\n pcFingerPrint: {5}",
                dataFilePath, primaryIdentifier, myAssayCertificatePath, certificationMethod, checkIsFromThisPc, pcFingerPrint);

            ValidateInputs(dataFilePath, primaryIdentifier);

            try
            {
                return Validate(dataFilePath, primaryIdentifier, myAssayCertificatePath, certificationMethod, checkIsFromThisPc, pcFingerPrint);
            }
            catch (Exception exception)
            {
                Log.For(ClassType).Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Checks run in order: empty path, then missing data file, then empty identifier, so a
        /// missing file is reported before an empty identifier; the certificate path is not checked
        /// here, because a missing certificate becomes a result code instead.
        /// </summary>
        private static void ValidateInputs(string dataFilePath, string primaryIdentifier)
        {
            if (string.IsNullOrEmpty(dataFilePath))
            {
                Log.For(ClassType).FatalFormat("Data file was not specified.");
                throw new ArgumentException("Data file was not specified.");
            }
            if (!File.Exists(dataFilePath))
            {
                var message = string.Format("Data file \"{0}\" is not exists.", dataFilePath);
                Log.For(ClassType).Fatal(message);
                throw new FileNotFoundException(message);
            }
            if (string.IsNullOrEmpty(primaryIdentifier))
            {
                Log.For(ClassType).FatalFormat("Primary identifier was not specified.");
                throw new ArgumentException("Primary identifier was not specified.");
            }
        }

        private static IEnumerable<ValidationErrorCode> Validate(string dataFilePath, string primaryIdentifier, string myAssayCertificatePath, CertificationMethod certificationMethod,
            bool checkIsFromThisPc, string pcFingerPrint)
        {
            List<ValidationErrorCode> results;
            // HashSha256 routes to the routine that compares hex strings, while the two
            // signature-based methods verify each stored value; an unlisted enum value throws, and
            // the outer catch logs it a second time as Error.
            switch (certificationMethod)
            {
                case CertificationMethod.HashSha256:
                    results = ValidateMd5Hash(dataFilePath, primaryIdentifier, myAssayCertificatePath, checkIsFromThisPc, pcFingerPrint);
                    break;
                case CertificationMethod.HashSha256WithDigitalSignature:
                    results = ValidateSha256Hash(dataFilePath, primaryIdentifier, myAssayCertificatePath, checkIsFromThisPc, pcFingerPrint);
                    break;
                case CertificationMethod.DigitalSignature:
                    results = ValidateDigitalSignature(dataFilePath, primaryIdentifier, myAssayCertificatePath, checkIsFromThisPc, pcFingerPrint);
                    break;
                default:
                    var message = string.Format("Invalid certification method: {0}", certificationMethod);
                    Log.For(ClassType).Fatal(message);
                    throw new InvalidOperationException(message);
            }
            // The report is logged before returning, so a routine that throws leaves no report
            // entry.
            LogValidationReport(results);
            return results;
        }

        /// <summary>
        /// Compares the hex forms the HashGenerator produces from the current file against the hex
        /// strings stored in the certificate, using ordinal string equality, so any difference in
        /// case or formatting of the stored hex counts as a mismatch.
        /// </summary>
        private static List<ValidationErrorCode> ValidateMd5Hash(string dataFilePath, string primaryIdentifier, string myAssayCertificatePath, bool checkIsFromThisPc, string pcFingerPrint)
        {
            var results = new List<ValidationErrorCode>();
            if (!File.Exists(myAssayCertificatePath))
            {
                results.Add(ValidationErrorCode.CertificateFileNotFound);
            }
            // Since the only code that can be in the list at this point is
            // CertificateFileNotFound, this is true exactly when the certificate file exists; a
            // missing certificate yields that one code alone.
            if (results.All((code) => code != ValidationErrorCode.CertificateFileNotFound))
            {
                // The file is read before the certificate is parsed, and only
                // CertificateFileCorruptedException is turned into a result here; any other
                // failure while reading propagates to the public method.
                var originalHashGenerator = ReadInputFile(dataFilePath, primaryIdentifier, pcFingerPrint, CertificationMethod.HashSha256);
                Certificate currentCertificate;
                try
                {
                    currentCertificate = XmlGateway.Read(myAssayCertificatePath);
                }
                catch (CertificateFileCorruptedException exception)
                {
                    Log.For(ClassType).Error(exception);
                    results.Add(ValidationErrorCode.CertificateFileCorrupted);
                    // A corrupt certificate returns immediately with that single code, since there
                    // are no stored values to compare against.
                    return results;
                }
                // When checkIsFromThisPc is false the fingerprint is not compared at all, though
                // it is still passed into the HashGenerator.
                if (checkIsFromThisPc)
                {
                    if (originalHashGenerator.PcFingerPrintHex != currentCertificate.PcFingerPrint)
                    {
                        results.Add(ValidationErrorCode.CertificateFileCreatedOnAnotherPc);
                    }
                }
                if (originalHashGenerator.DataHex != currentCertificate.FileData)
                {
                    results.Add(ValidationErrorCode.DataFileDataChanged);
                }
                if (originalHashGenerator.FileNameHex != currentCertificate.FileName)
                {
                    results.Add(ValidationErrorCode.DataFileNameChanged);
                }
                // Timestamps are checked as a chain: a changed creation stamp reports only
                // DataFileCreateDateTimeChanged and skips the modify check, because the else-if
                // runs only when creation matches.
                if (originalHashGenerator.CreateDateTimeHex != currentCertificate.CreateFileDateTime)
                {
                    results.Add(ValidationErrorCode.DataFileCreateDateTimeChanged);
                }
                else if (originalHashGenerator.ModifyDateTimeHex != currentCertificate.ModifyFileDateTime)
                {
                    // Equal stored creation and modify values mean the file was untouched when
                    // certified; for example stored create and modify both X with a new current
                    // modify Y gives DataFileModifiedSinceCreated, while stored create X and
                    // modify Y with current modify Z gives DataFileModifyDateTimeChanged.
                    if (currentCertificate.CreateFileDateTime == currentCertificate.ModifyFileDateTime)
                    {
                        results.Add(ValidationErrorCode.DataFileModifiedSinceCreated);
                    }
                    else
                    {
                        results.Add(ValidationErrorCode.DataFileModifyDateTimeChanged);
                    }
                }
                // A mismatch means the certificate records a different primary identifier than the
                // one passed in.
                if (originalHashGenerator.IdentifierHex != currentCertificate.Identifier)
                {
                    results.Add(ValidationErrorCode.CertificateFileCreatedByWrongApplication);
                }
            }
            return results;
        }

        /// <summary>
        /// Follows the same order and result rules as the hex comparison, but turns each stored hex
        /// string into bytes and asks Sha256HashDigitalSignature.VerifySign to check it against the
        /// value from the current file. The HashGenerator is built inside a try, and a
        /// PfxFileNotExistsException from it becomes the single code PfxFileNotExists.
        /// </summary>
        private static List<ValidationErrorCode> ValidateSha256Hash(string dataFilePath, string primaryIdentifier, string myAssayCertificatePath, bool checkIsFromThisPc, string pcFingerPrint)
        {
            var results = new List<ValidationErrorCode>();
            if (!File.Exists(myAssayCertificatePath))
            {
                results.Add(ValidationErrorCode.CertificateFileNotFound);
            }
            if (results.All((code) => code != ValidationErrorCode.CertificateFileNotFound))
            {
                HashGenerator originalHashGenerator;
                try
                {
                    originalHashGenerator = ReadInputFile(dataFilePath, primaryIdentifier, pcFingerPrint, CertificationMethod.HashSha256WithDigitalSignature);
                }
                catch (PfxFileNotExistsException exception)
                {
                    Log.For(ClassType).Error(exception);
                    results.Add(ValidationErrorCode.PfxFileNotExists);
                    // Returns before the certificate is read, so a missing PFX file hides every
                    // other code, including a corrupt certificate.
                    return results;
                }
                Certificate currentCertificate;
                try
                {
                    currentCertificate = XmlGateway.Read(myAssayCertificatePath);
                }
                catch (CertificateFileCorruptedException exception)
                {
                    Log.For(ClassType).Error(exception);
                    results.Add(ValidationErrorCode.CertificateFileCorrupted);
                    return results;
                }
                if (checkIsFromThisPc)
                {
                    // HexStringToHash decodes the stored hex to bytes that VerifySign checks
                    // against the raw fingerprint; a false result records
                    // CertificateFileCreatedOnAnotherPc.
                    if (!Sha256HashDigitalSignature.VerifySign(originalHashGenerator.PcFingerPrint, HexadecimalUtil.HexStringToHash(currentCertificate.PcFingerPrint)))
                    {
                        results.Add(ValidationErrorCode.CertificateFileCreatedOnAnotherPc);
                    }
                }
                if (!Sha256HashDigitalSignature.VerifySign(originalHashGenerator.Data, HexadecimalUtil.HexStringToHash(currentCertificate.FileData)))
                {
                    results.Add(ValidationErrorCode.DataFileDataChanged);
                }
                if (!Sha256HashDigitalSignature.VerifySign(originalHashGenerator.FileName, HexadecimalUtil.HexStringToHash(currentCertificate.FileName)))
                {
                    results.Add(ValidationErrorCode.DataFileNameChanged);
                }
                // The date checks use the HashGenerator's formatted creation and modify times,
                // built from the file's UTC stamps in ReadInputFile.
                if (!Sha256HashDigitalSignature.VerifySign(originalHashGenerator.CreateDateTimeFormatted, HexadecimalUtil.HexStringToHash(currentCertificate.CreateFileDateTime)))
                {
                    results.Add(ValidationErrorCode.DataFileCreateDateTimeChanged);
                }
                else if (!Sha256HashDigitalSignature.VerifySign(originalHashGenerator.ModifyDateTimeFormatted, HexadecimalUtil.HexStringToHash(currentCertificate.ModifyFileDateTime)))
                {
                    // The stored hex strings, not the decoded bytes, are compared here, with the
                    // same meaning as in the hex routine: equal stored stamps mean the file was
                    // unmodified when certified.
                    if (currentCertificate.CreateFileDateTime == currentCertificate.ModifyFileDateTime)
                    {
                        results.Add(ValidationErrorCode.DataFileModifiedSinceCreated);
                    }
                    else
                    {
                        results.Add(ValidationErrorCode.DataFileModifyDateTimeChanged);
                    }
                }
                if (!Sha256HashDigitalSignature.VerifySign(originalHashGenerator.Identifier, HexadecimalUtil.HexStringToHash(currentCertificate.Identifier)))
                {
                    results.Add(ValidationErrorCode.CertificateFileCreatedByWrongApplication);
                }
            }
            return results;
        }

        /// <summary>
        /// Same flow as the SHA-256 signature routine, but each stored value is checked with
        /// DigitalSignature.VerifySignature; the PFX and corruption early returns and the chained
        /// date checks behave identically.
        /// </summary>
        private static List<ValidationErrorCode> ValidateDigitalSignature(string dataFilePath, string primaryIdentifier, string myAssayCertificatePath, bool checkIsFromThisPc, string pcFingerPrint)
        {
            var results = new List<ValidationErrorCode>();
            if (!File.Exists(myAssayCertificatePath))
            {
                results.Add(ValidationErrorCode.CertificateFileNotFound);
            }
            if (results.All((code) => code != ValidationErrorCode.CertificateFileNotFound))
            {
                HashGenerator originalHashGenerator;
                try
                {
                    originalHashGenerator = ReadInputFile(dataFilePath, primaryIdentifier, pcFingerPrint, CertificationMethod.DigitalSignature);
                }
                catch (PfxFileNotExistsException exception)
                {
                    Log.For(ClassType).Error(exception);
                    results.Add(ValidationErrorCode.PfxFileNotExists);
                    return results;
                }
                Certificate currentCertificate;
                try
                {
                    currentCertificate = XmlGateway.Read(myAssayCertificatePath);
                }
                catch (CertificateFileCorruptedException exception)
                {
                    Log.For(ClassType).Error(exception);
                    results.Add(ValidationErrorCode.CertificateFileCorrupted);
                    return results;
                }
                if (checkIsFromThisPc)
                {
                    if (!DigitalSignature.VerifySignature(originalHashGenerator.PcFingerPrint, HexadecimalUtil.HexStringToHash(currentCertificate.PcFingerPrint)))
                    {
                        results.Add(ValidationErrorCode.CertificateFileCreatedOnAnotherPc);
                    }
                }
                if (!DigitalSignature.VerifySignature(originalHashGenerator.Data, HexadecimalUtil.HexStringToHash(currentCertificate.FileData)))
                {
                    results.Add(ValidationErrorCode.DataFileDataChanged);
                }
                if (!DigitalSignature.VerifySignature(originalHashGenerator.FileName, HexadecimalUtil.HexStringToHash(currentCertificate.FileName)))
                {
                    results.Add(ValidationErrorCode.DataFileNameChanged);
                }
                // As in the other routines, a failed creation check suppresses the modify check,
                // so at most one date code is reported.
                if (!DigitalSignature.VerifySignature(originalHashGenerator.CreateDateTimeFormatted, HexadecimalUtil.HexStringToHash(currentCertificate.CreateFileDateTime)))
                {
                    results.Add(ValidationErrorCode.DataFileCreateDateTimeChanged);
                }
                else if (!DigitalSignature.VerifySignature(originalHashGenerator.ModifyDateTimeFormatted, HexadecimalUtil.HexStringToHash(currentCertificate.ModifyFileDateTime)))
                {
                    if (currentCertificate.CreateFileDateTime == currentCertificate.ModifyFileDateTime)
                    {
                        results.Add(ValidationErrorCode.DataFileModifiedSinceCreated);
                    }
                    else
                    {
                        results.Add(ValidationErrorCode.DataFileModifyDateTimeChanged);
                    }
                }
                if (!DigitalSignature.VerifySignature(originalHashGenerator.Identifier, HexadecimalUtil.HexStringToHash(currentCertificate.Identifier)))
                {
                    results.Add(ValidationErrorCode.CertificateFileCreatedByWrongApplication);
                }
            }
            return results;
        }

        /// <summary>
        /// Joins the codes by their enum names, for example "DataFileDataChanged,
        /// DataFileNameChanged", not by their Description text.
        /// </summary>
        private static void LogValidationReport(List<ValidationErrorCode> validationErrorCodes)
        {
            if (validationErrorCodes.Any())
            {
                Log.For(ClassType).InfoFormat("Certificate validated. Error codes found: {0}", string.Join(", ", validationErrorCodes));
            }
            else
            {
                Log.For(ClassType).Info("Certificate validated. No error codes.");
            }
        }

        /// <summary>
        /// Builds the HashGenerator for the given method from the current state of the data file:
        /// its bytes through FileGateway, the name without directory, and creation and last-write
        /// times in UTC, so the stamps do not depend on the machine's time zone; the fingerprint
        /// and identifier are taken from the caller as given.
        /// </summary>
        private static HashGenerator ReadInputFile(string dataFilePath, string primaryIdentifier, string pcFingerPrint, CertificationMethod method)
        {
            Log.For(ClassType).Info("Reading input file.");
            var fileInfo = new FileInfo(dataFilePath);
            return new HashGenerator(method)
            {
                Data = FileGateway.ReadFileData(fileInfo),
                FileName = fileInfo.Name,
                CreateDateTime = fileInfo.CreationTimeUtc,
                ModifyDateTime = fileInfo.LastWriteTimeUtc,
                PcFingerPrint = pcFingerPrint,
                Identifier = primaryIdentifier
            };
        }
    }
}
