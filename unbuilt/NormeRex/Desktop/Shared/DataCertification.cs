/*
 * Checks a batch of files against their certificate files and builds one readable report of the
 * problems found. ValidateFiles decides once whether this PC requires certification, then passes
 * each file through an impersonated check. That check finds the file's certificate, calls the
 * validator with the PC fingerprint, and turns each returned error code into its description text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using NormeRex.Common;
using NormeRex.DataCertification.Common;
using NormeRex.DataCertification.Common.Gateways;
using NormeRex.DataCertification.Validator;
using NormeRex.DataCertification.Validator.Enums;
using NormeRex.Desktop.Security;

namespace NormeRex.Desktop.Shared
{
    public static class DataCertification
    {
        private const string CertificateKey = "YOUR-CERTIFICATE-KEY";
        private static readonly CertificationMethod CertificationMethod = CertificationMethod.CertificationKb;

        public static string ValidateFiles(IEnumerable<string> files)
        {
            // Materialises the input once so that the emptiness check and the per-file loop do not
            // enumerate it twice.
            var filesArray = files as string[] ?? files.ToArray();

            if (!filesArray.Any())
            {
                return string.Empty;
            }

            // Evaluated once per batch, so every file is checked under the same requirement.
            var isCertificationRequired = EnhancedSecurity.CanPerformOperation(Operations.ImportMeasurementRequiresCertificationFromThisPC, false, false);
            // Files with no errors give empty strings, which are dropped here, so a clean batch
            // returns an empty string.
            return string.Join(Environment.NewLine + "    ", filesArray.Select(file => ValidateFile(file, isCertificationRequired)).Where(validationResult => !string.IsNullOrEmpty(validationResult)));
        }

        private static string ValidateFile(string entry, bool isCertificationRequired)
        {
            return EnhancedSecurity.ImpersonateAssayDataFunction<bool, string>(ValidateFileImpersonated, entry, isCertificationRequired);
        }

        private static string ValidateFileImpersonated(string entry, bool isCertificationRequired)
        {
            try
            {
                var certificatePath = GetCertificateFilePath(entry);
                var validationResult = Validator.ValidateCertificateFile(entry, CertificateKey, certificatePath, CertificationMethod, isCertificationRequired, RegistryGateway.LoadPcFingerPrint()).ToList();
                // Each error code becomes its own indented line, so two codes for one file produce
                // two "description for entry." lines.
                return string.Join(Environment.NewLine + "    ", validationResult.Select(vr => string.Format("{0} for {1}.", GetErrorDescriptionFromErrorCode(vr), entry)));
            }
            catch (Exception ex)
            {
                // The exception details go only to the log, and the caller gets a generic message;
                // one failing file therefore does not stop the rest of the batch.
                Logger.Write.Error(string.Format("Error in file validation {0}", entry), ex);
                return "Error in file validation";
            }
        }

        private static string GetCertificateFilePath(string entry)
        {
            var certificatePath = XmlGateway.GetCertificateFileName(entry);
            // If the current name is missing, the legacy name is returned even when that file does
            // not exist either.
            if (!File.Exists(certificatePath))
            {
                certificatePath = XmlGateway.GetCertificateFileNameLegacy(entry);
            }

            return certificatePath;
        }

        private static string GetErrorDescriptionFromErrorCode(ValidationErrorCode validationErrorCode)
        {
            // Reads the Description attribute of the enum member, and falls back to the member's
            // name when it has none.
            var attributes = (DescriptionAttribute[])validationErrorCode.GetType().GetField(validationErrorCode.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : validationErrorCode.ToString();
        }
    }
}
