/*
 * Fixed message texts for the ways a certificate check can fail, covering a missing or damaged
 * certificate, a missing key file, the machine or application that made it, and each attribute of
 * the data file that can differ.
 */
namespace App.Certification
{
    internal static class ErrorMessages
    {
        public const string CertificateFileNotFound = "Certificate file not found";
        public const string PfxFileNotExists = "The PFX file does not exist";
        public const string CertificateFileCorrupted = "The certificate file is corrupted";
        public const string CertificateNotCreatedOnThisPc = "The certificate file was not created on this PC";
        public const string CertificateNotCreatedByPrimaryApp = "The certificate file was not created by the expected primary application";
        /// <summary>
        /// Each of the following texts names a single attribute of the data file, such as its
        /// modified time, content, name or created time, so a failure can say which one differed.
        /// </summary>
        public const string DataFileModifiedDateChanged = "The data file's modified date has changed";
        public const string DataChanged = "The data in the file has changed";
        public const string DataFileNameChanged = "The filename of the data file has changed";
        public const string DataFileCreatedDateChanged = "The created date/time stamp of the data file has changed";
        public const string DataFileModifiedSinceCreation = "The data file has been modified since it was first created";
        public const string PcFingerprintNotWritten = "The PC fingerprint cannot be written";
        public const string CertificationMetaDataChanged = "The certification information data has changed";
    }
}
