/*
 * The security settings the console reads and writes, as get-set properties. They cover protected
 * and approved import folders, report and Word protection, service and login behaviour, electronic
 * signatures, backup and account passwords. They also include credentials for folder access.
 * Because every property has both accessors, one interface serves loading and saving, and CopyTo
 * moves a whole set into another IRegistrySettings.
 */
namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Used by the security console (RSA setup and options command) to manage security settings
    /// Fields stored in the registry should reflect the same fields in the <see cref="SecurityConfiguration"/> class
    /// </summary>
    public interface IRegistrySettings
    {
        bool IsEnabled { get; set; }
        string ProtectedDataFolder { get; set; }
        bool SecureFileProtection { get; set; }
        bool UseApprovedImportFolder { get; set; }
        string ApprovedImportFolder { get; set; }
        string WindowsAccountRoutine { get; set; }
        bool UseReportProtection { get; set; }
        /// <summary>
        /// NOTE: This must be encrypted and decrypted when read/written!
        /// </summary>
        string ExcelProtectionPassword { get; set; }
        bool WordProtectReportElementsOnly { get; set; }

        bool SyncServiceRunningState { get; set; }
        bool AutologinAnyWindowsAccount { get; set; }
        bool UseElectronicSignatures { get; set; }
        bool SignatureRequiresSignerToRemainValid { get; set; }
        /// <summary>
        /// Held here as a plain int, whereas ISecurityManagerClient exposes DataCertificationMethod
        /// as its own type.
        /// </summary>
        int DataCertificationMethod { get; set; }
        string ConfigVersion { get; set; }
        string BackupPassword { get; set; }
        /// <summary>
        /// This flag and the username, password, domain and logon type after it form one set of
        /// approved import folder account details.
        /// </summary>
        bool UseApprovedImportFolderImpersonation { get; set; }
        string ApprovedImportFolderUsername { get; set; }
        string ApprovedImportFolderPassword { get; set; }
        string ApprovedImportFolderDomain { get; set; }
        int ApprovedImportFolderLogonType { get; set; }
        /// <summary>
        /// Same pattern as the approved import folder group: a flag followed by username, password,
        /// domain and logon type.
        /// </summary>
        bool UseCustomAssayDataFolderCredentials { get; set; }
        string AssayDataFolderUsername { get; set; }
        string AssayDataFolderPassword { get; set; }
        string AssayDataFolderDomain { get; set; }
        int AssayDataFolderLogonType { get; set; }
        string InternalDataAccountPassword { get; set; }
        string InternalManagerAccountPassword { get; set; }

        void CopyTo(IRegistrySettings settings);
    }
}
