/*
 * Stores and loads certificate records as XML files that sit beside the data file they certify.
 * The certificate path is always the data file's full path plus a fixed suffix, so every data file
 * maps to exactly one certificate. Any failure to save, load or parse is rethrown as
 * CertificateFileCorruptedException, and a loaded certificate missing a required field is treated
 * the same way. Metadata reads go through ReadCertificate, so they share its checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.DataCertification;
using NormeRex.DataCertification.Exceptions;
using NormeRex.DataCertification.Gateways;

namespace App.Certification
{
    internal class CertificateXmlGateway : IXmlGateway
    {
        public string WriteCertificate(Certificate data, string originalFileDestination)
        {
            if (string.IsNullOrEmpty(originalFileDestination))
            {
                throw new ArgumentException("The original file destination is not defined.");
            }

            // For a data file "report.csv" the certificate is "report.csv" with the suffix
            // appended, keeping the original extension in the name.
            var certificationFileDestination = GetCertificateFileName(originalFileDestination);

            // The old certificate is removed before saving, so if the save then fails, no earlier
            // certificate is left at this path.
            if (File.Exists(certificationFileDestination))
            {
                File.Delete(certificationFileDestination);
            }

            try
            {
                XmlFile.SaveXml<Certificate>(data, certificationFileDestination);
            }
            catch (Exception ex)
            {
                // The message carries the inner exception's full text, stack trace included, when
                // one exists, and otherwise only the outer message.
                throw new CertificateFileCorruptedException((ex.InnerException?.ToString() ?? ex.Message));
            }

            return certificationFileDestination;
        }

        public Certificate ReadCertificate(string certificatePath)
        {
            try
            {
                var result = XmlFile.LoadXml<Certificate>(certificatePath);
                // A certificate lacking any of these six fields counts as corrupted, even if the
                // XML itself parsed.
                if (result.FileData == null || result.FileCreationDateTime == null || result.FileModifiedDateTime == null || result.PcFingerPrint == null || result.Identifier == null || result.FileName == null)
                    throw new CertificateFileCorruptedException("certificate");
                return result;
            }
            catch (CertificateFileCorruptedException)
            {
                // This exception is rethrown as it is, so the general catch below does not wrap
                // the field check's error a second time.
                throw;
            }
            catch (Exception ex)
            {
                throw new CertificateFileCorruptedException((ex.InnerException?.ToString() ?? ex.Message));
            }
        }

        /// <summary>
        /// This is an iterator, so ReadCertificate and its exceptions run only when the caller
        /// first enumerates the result, not when this method is called.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetCertificationMetaData(string certificatePath)
        {
            var certificate = ReadCertificate(certificatePath);

            if (certificate.CertificateMetaData == null)
            {
                yield break;
            }

            foreach (var metaData in certificate.CertificateMetaData)
            {
                yield return new KeyValuePair<string, string>(metaData.Key, metaData.Value);
            }
        }

        [Obsolete("GetCertificateFileNameLegacy is deprecated, please use GetCertificateFileName instead.")]
        public string GetCertificateFileNameLegacy(string dataFilePath)
        {
            // Path.ChangeExtension replaces the extension rather than appending to it:
            // "report.csv" gives "report" plus the suffix, so "report.csv" and "report.txt" would
            // share one certificate path.
            return Path.ChangeExtension(dataFilePath, ".normerexcert.xml");
        }

        public string GetCertificateFileName(string dataFilePath)
        {
            return dataFilePath + ".normerexcert.xml";
        }
    }
}
