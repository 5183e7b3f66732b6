/*
 * Maps each security setting to a named key and a typed value, and leaves the storage and
 * encryption to a subclass through abstract Get/Set and Encrypt/DecryptOrDefault hooks. Each
 * property reads or writes its key on every access, with no caching. Two password properties store
 * encrypted bytes and decrypt on read, with a fallback. CopyTo transfers settings to another
 * IRegistrySettings by reflection, through the same getters and setters.
 */
using System;

namespace NormeRex.Desktop.Security
{
    public abstract class RegistrySettingsBase : IRegistrySettings
    {
        /// <summary>
        /// These strings are the stored key names. Renaming one makes its property read a different
        /// key, so values already stored under the old name would no longer be found.
        /// </summary>
        private const string AutologinAnyWindowsAccountKeyName = "AutologinAnyWindowsAccount";
        private const string BackupPasswordKeyName = "BackupPassword";
        private const string ConfigVersionKeyName = "ConfigVersion";
        private const string DataCertificationMethodKeyName = "DataCertificationMethod";
        private const string DataFolderKeyName = "DataFolder";
        private const string EnabledKeyName = "Enabled";
        private const string ExcelProtectionPasswordKeyName = "ExcelProtectionPassword";
        private const string ApprovedImportFolderKeyName = "ApprovedImportFolder";
        private const string ApprovedImportFolderUsernameKeyName = "ApprovedImportFolderUsername";
        private const string ApprovedImportFolderPasswordKeyName = "ApprovedImportFolderPassword";
        private const string ApprovedImportFolderDomainKeyName = "ApprovedImportFolderDomain";
        private const string ApprovedImportFolderLogonTypeKeyName = "ApprovedImportFolderLogonType";
        private const string AssayDataFolderUsernameKeyName = "AssayDataFolderUsername";
        private const string AssayDataFolderPasswordKeyName = "AssayDataFolderPassword";
        private const string AssayDataFolderDomainKeyName = "AssayDataFolderDomain";
        private const string AssayDataFolderLogonTypeKeyName = "AssayDataFolderLogonType";
        private const string InternalDataAccountPasswordKeyName = "InternalDataAccountPassword";
        private const string InternalManagerAccountPasswordKeyName = "InternalManagerAccountPassword";
        private const string SecureFileProtectionKeyName = "SecureFileProtection";
        private const string SignatureRequiresSignerToRemainValidKeyName = "SignatureRequiresSignerToRemainValid";
        private const string SyncServiceRunningStateKey = "SyncServiceRunningState";
        private const string UseApprovedImportFolderKeyName = "UseApprovedImportFolder";
        private const string UseApprovedImportFolderImpersonationKeyName = "UseApprovedImportFolderImpersonation";
        private const string UseCustomAssayDataFolderCredentialsKeyName = "UseCustomAssayDataFolderCredentials";
        private const string UseElectronicSignaturesKeyName = "UseElectronicSignatures";
        private const string UseReportProtectionKeyName = "UseReportProtection";
        private const string WindowsAccountRoutineKeyName = "WindowsAccountRoutine";
        private const string WordProtectReportElementsOnlyKeyName = "WordProtectReportElementsOnly";

        /// <summary>
        /// Each getter's default is returned when the key is absent. Properties below that pass no
        /// default get false, 0, "" or null.
        /// </summary>
        protected abstract string GetString(string key, string defaultValue = "");
        protected abstract void SetString(string key, string value);
        protected abstract bool GetBool(string key, bool defaultValue = false);
        protected abstract void SetBool(string key, bool value);
        protected abstract int GetInt(string key, int defaultValue = 0);
        protected abstract void SetInt(string key, int value);
        protected abstract byte[] GetBinary(string key, byte[] defaultValue = null);
        protected abstract void SetBinary(string key, byte[] value);
        /// <summary>
        /// Encrypt and DecryptOrDefault are used only by ExcelProtectionPassword and
        /// AssayDataFolderPassword. These two are stored as binary, while the other password-named
        /// settings go through GetString and SetString.
        /// </summary>
        protected abstract byte[] Encrypt(string value);
        protected abstract string DecryptOrDefault(byte[] value, string fallbackValue);

        public bool IsEnabled
        {
            get => GetBool(EnabledKeyName);
            set => SetBool(EnabledKeyName, value);
        }

        public string ProtectedDataFolder
        {
            get => GetString(DataFolderKeyName);
            set => SetString(DataFolderKeyName, value);
        }

        public bool SecureFileProtection
        {
            // This is the only bool setting that defaults to true when nothing is stored; every
            // other GetBool here falls back to false.
            get => GetBool(SecureFileProtectionKeyName, defaultValue: true);
            set => SetBool(SecureFileProtectionKeyName, value);
        }

        public bool UseApprovedImportFolder
        {
            get => GetBool(UseApprovedImportFolderKeyName);
            set => SetBool(UseApprovedImportFolderKeyName, value);
        }

        public string ApprovedImportFolder
        {
            get => GetString(ApprovedImportFolderKeyName);
            set => SetString(ApprovedImportFolderKeyName, value);
        }

        public string WindowsAccountRoutine
        {
            get => GetString(WindowsAccountRoutineKeyName);
            set => SetString(WindowsAccountRoutineKeyName, value);
        }

        public bool UseReportProtection
        {
            get => GetBool(UseReportProtectionKeyName);
            set => SetBool(UseReportProtectionKeyName, value);
        }

        public string ExcelProtectionPassword
        {
            // If no bytes are stored, or they fail to decrypt, this reads
            // SecuritySettings.DefaultExcelProtectionPassword instead. Setting null or ""
            // therefore reads back as that default, not as empty.
            get => DecryptOrDefault(GetBinary(ExcelProtectionPasswordKeyName), fallbackValue: SecuritySettings.DefaultExcelProtectionPassword);
            set => SetBinary(ExcelProtectionPasswordKeyName, Encrypt(value));
        }

        public bool WordProtectReportElementsOnly
        {
            get => GetBool(WordProtectReportElementsOnlyKeyName);
            set => SetBool(WordProtectReportElementsOnlyKeyName, value);
        }

        public bool SyncServiceRunningState
        {
            get => GetBool(SyncServiceRunningStateKey);
            set => SetBool(SyncServiceRunningStateKey, value);
        }

        public bool AutologinAnyWindowsAccount
        {
            get => GetBool(AutologinAnyWindowsAccountKeyName);
            set => SetBool(AutologinAnyWindowsAccountKeyName, value);
        }

        public bool UseElectronicSignatures
        {
            get => GetBool(UseElectronicSignaturesKeyName);
            set => SetBool(UseElectronicSignaturesKeyName, value);
        }

        public bool SignatureRequiresSignerToRemainValid
        {
            get => GetBool(SignatureRequiresSignerToRemainValidKeyName);
            set => SetBool(SignatureRequiresSignerToRemainValidKeyName, value);
        }

        public int DataCertificationMethod
        {
            // The integer settings default to 0 when absent, and any int is accepted; no range is
            // checked here.
            get => GetInt(DataCertificationMethodKeyName);
            set => SetInt(DataCertificationMethodKeyName, value);
        }

        public string ConfigVersion
        {
            get => GetString(ConfigVersionKeyName);
            set => SetString(ConfigVersionKeyName, value);
        }

        /// <summary>
        /// BackupPassword is written and read as a string through SetString and GetString, without
        /// Encrypt. Moving it to encrypted binary would change the key's stored type.
        /// </summary>
        public string BackupPassword
        {
            get => GetString(BackupPasswordKeyName);
            set => SetString(BackupPasswordKeyName, value);
        }

        public bool UseApprovedImportFolderImpersonation
        {
            get => GetBool(UseApprovedImportFolderImpersonationKeyName);
            set => SetBool(UseApprovedImportFolderImpersonationKeyName, value);
        }

        public string ApprovedImportFolderUsername
        {
            get => GetString(ApprovedImportFolderUsernameKeyName);
            set => SetString(ApprovedImportFolderUsernameKeyName, value);
        }

        public string ApprovedImportFolderPassword
        {
            get => GetString(ApprovedImportFolderPasswordKeyName);
            set => SetString(ApprovedImportFolderPasswordKeyName, value);
        }

        public string ApprovedImportFolderDomain
        {
            get => GetString(ApprovedImportFolderDomainKeyName);
            set => SetString(ApprovedImportFolderDomainKeyName, value);
        }

        public int ApprovedImportFolderLogonType
        {
            get => GetInt(ApprovedImportFolderLogonTypeKeyName);
            set => SetInt(ApprovedImportFolderLogonTypeKeyName, value);
        }

        public bool UseCustomAssayDataFolderCredentials
        {
            get => GetBool(UseCustomAssayDataFolderCredentialsKeyName);
            set => SetBool(UseCustomAssayDataFolderCredentialsKeyName, value);
        }

        public string AssayDataFolderUsername
        {
            get => GetString(AssayDataFolderUsernameKeyName);
            set => SetString(AssayDataFolderUsernameKeyName, value);
        }

        public string AssayDataFolderPassword
        {
            // The fallback here is string.Empty, so an unset or undecryptable value reads as "".
            get => DecryptOrDefault(GetBinary(AssayDataFolderPasswordKeyName), fallbackValue: string.Empty);
            set => SetBinary(AssayDataFolderPasswordKeyName, Encrypt(value));
        }

        public string AssayDataFolderDomain
        {
            get => GetString(AssayDataFolderDomainKeyName);
            set => SetString(AssayDataFolderDomainKeyName, value);
        }

        public int AssayDataFolderLogonType
        {
            get => GetInt(AssayDataFolderLogonTypeKeyName);
            set => SetInt(AssayDataFolderLogonTypeKeyName, value);
        }

        public string InternalDataAccountPassword
        {
            get => GetString(InternalDataAccountPasswordKeyName);
            set => SetString(InternalDataAccountPasswordKeyName, value);
        }

        public string InternalManagerAccountPassword
        {
            get => GetString(InternalManagerAccountPasswordKeyName);
            set => SetString(InternalManagerAccountPasswordKeyName, value);
        }

        /// <summary>
        /// Copies every public instance property declared on IRegistrySettings that has both a
        /// getter and a setter. Each value is read through this object's getter and written through
        /// the target's setter. An encrypted property that is on the interface is therefore
        /// decrypted here and re-encrypted by the target's own Encrypt. A value that fails to
        /// decrypt is copied as its fallback.
        /// </summary>
        public void CopyTo(IRegistrySettings other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            // The property list comes from the interface type, not this class. Properties added
            // only to a subclass are not copied, and a property the target exposes only through
            // the interface is still set.
            System.Reflection.PropertyInfo[] sourceProperties = typeof(IRegistrySettings).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo property in sourceProperties)
            {
                // Read-only or write-only interface properties are skipped and raise no error.
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(other, property.GetValue(this));
                }
            }
        }
    }
}
