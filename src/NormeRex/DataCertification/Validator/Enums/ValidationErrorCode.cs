/*
 * Lists the outcomes a certificate check can report, each carrying a readable Description
 * attribute that EnumHelper.GetDescription returns as text for that code.
 */
using System.ComponentModel;

namespace NormeRex.DataCertification.Validator.Enums
{
    /// <summary>
    /// Members get implicit values 0 to 10 in declaration order, so inserting or reordering members
    /// changes the number of every later code; Validator returns these in the order its checks run.
    /// </summary>
    public enum ValidationErrorCode
    {
        [Description("Certificate file not found")]
        CertificateFileNotFound,
        [Description("The PFX file does not exist")]
        PfxFileNotExists,
        [Description("The certificate file is corrupted")]
        CertificateFileCorrupted,
        [Description("The certificate file was not created on this PC")]
        CertificateFileCreatedOnAnotherPc,
        [Description("The certificate file was not created by the expected primary application")]
        CertificateFileCreatedByWrongApplication,
        [Description("The data file's modified date has changed")]
        DataFileModifyDateTimeChanged,
        [Description("The data in the file has changed")]
        DataFileDataChanged,
        [Description("The filename of the data file has changed")]
        DataFileNameChanged,
        [Description("The created date/time stamp of the data file has changed")]
        DataFileCreateDateTimeChanged,
        [Description("The data file has been modified since it was first created")]
        DataFileModifiedSinceCreated,
        [Description("The PC fingerprint cannot be written")]
        PcFingerPrintCanNotBeWrite
    }
}
