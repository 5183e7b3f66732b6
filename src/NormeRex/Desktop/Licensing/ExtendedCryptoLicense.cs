/*
 * Extends the CryptoLicense base so that the license code and deactivation records live in the
 * registry under a path derived from the application id, and maps license status flags to
 * user-facing texts. Load reads the binary default value at that path as Base64, and Save writes
 * it back and then reads it again to confirm. When running for the current user only, values are
 * written directly. Otherwise each value is packed into an encrypted JSON record and passed to an
 * elevated helper process. UpdateRegistryPath sets both the path and the mode flag that these
 * calls rely on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using LogicNP.CryptoLicensing;
using Microsoft.Win32;
using NormeRex.Common;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.Common.ExchangeModels;
using Newtonsoft.Json;

namespace NormeRex.Desktop.Licensing
{
    internal class ExtendedCryptoLicense : CryptoLicense
    {
        /// <summary>
        /// Used only to supply the support address in the date-tamper error message.
        /// </summary>
        private readonly ClientLicensingConfiguration _configuration;

        public ExtendedCryptoLicense(string validationKey, ClientLicensingConfiguration configuration)
            : base(validationKey)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// The path depends only on the application id and the output of the 512 key-size
        /// encryptor, so every call with the same id and flag targets the same key.
        /// </summary>
        public void UpdateRegistryPath(Guid appId, bool currentUserRunOnly)
        {
            _currentUserRunOnly = currentUserRunOnly;

            byte[] appIdHash = EncryptionHelper.GetEncryptor(EncryptionHelper.KeySize.Key512).Encrypt(appId.ToByteArray());

            byte[] keyHash = new byte[16];
            // Takes the last 16 bytes of the encrypted id as GUID bytes; for a 64-byte output that
            // is bytes 48 to 63. An output shorter than 16 bytes makes Array.Copy throw.
            Array.Copy(appIdHash, appIdHash.Length - keyHash.Length, keyHash, 0, keyHash.Length);

            var guid = new Guid(keyHash);

            // The "B" format wraps the GUID in braces, and the hive follows the flag, so per-user
            // and per-machine installs store values in different places.
            RegistryStoragePath =
                string.Format("{0}\\Software\\Classes\\CLSID\\{1}\\InProcServer32",
                    currentUserRunOnly ? "HKEY_CURRENT_USER" : "HKEY_LOCAL_MACHINE",
                    guid.ToString("B"));
        }

        // MachineDataHelper (the encrypted machine code) is not built: its encryptor's keys stand nowhere. The
        // machine code and its check are the licence library's own, which refuses.
        public override byte[] GetLocalMachineCode()
        {
            return base.GetLocalMachineCode();
        }

        public override bool IsMachineCodeValid()
        {
            bool result = base.IsMachineCodeValid();
            return result;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins, so a status carrying both an
        /// expiry flag and SignatureInvalid reports "Expired".
        /// </summary>
        public string GetStatusCodeAsString()
        {
            if (_expiredStatuses.Any(ls => (Status & ls) > 0))
            {
                return "Expired";
            }
            if ((Status & LicenseStatus.SignatureInvalid) > 0)
            {
                return "No valid license found";
            }
            if ((Status & LicenseStatus.Deactivated) > 0)
            {
                return "No valid license found (a previous license was deactivated and removed from this machine)";
            }
            if (_dateTamperStatuses.Any(ls => (Status & ls) > 0) ||
                _tamperedStatuses.Any(ls => (Status & ls) > 0))
            {
                return "License tampered";
            }
            // Any status outside the groups checked above falls back to the enum's own text.
            return Status.ToString();
        }

        /// <summary>
        /// Uses the same precedence as GetStatusCodeAsString, but adds a machine-code check before
        /// deactivation and reports the two tamper groups separately.
        /// </summary>
        public string GetStatusCodeAsErrorMessage()
        {
            var result = Status;
            if (_expiredStatuses.Any(ls => (Status & ls) > 0))
            {
                return "The license has expired.";
            }

            if ((Status & LicenseStatus.SignatureInvalid) > 0)
            {
                return "No valid license found.";
            }

            if ((Status & LicenseStatus.MachineCodeInvalid) > 0)
            {
                return
                    "The license key is appointed to another machine. "
                    + "Please ensure that use are using the same machine or contact support for assistance.";
            }

            if ((Status & LicenseStatus.Deactivated) > 0)
            {
                return "No valid license found (a previous license was deactivated and removed from this machine).";
            }

            if (_dateTamperStatuses.Any(ls => (Status & ls) > 0))
            {
                return string.Format(
                    "Unusual system date changes have been detected. "
                    + "Your license is now blocked on this PC. For more information please contact {0}.",
                    _configuration.SupportEmail);
            }

            if (_tamperedStatuses.Any(ls => (Status & ls) > 0))
            {
                return
                    "Application modules tampering or remote access was detected. "
                    + "Your license is blocked on this PC. If you think it was a mistake, please contact support for further assistance.";
            }

            // Anything not matched above is described by the base class's combined exception text.
            return GetAllStatusExceptionsAsString();
        }

        public override bool CreateDeactivationRecord(string recordID)
        {
            // Short-circuits: an existing record returns true without a write, otherwise the value
            // 1 is written.
            return IsDeactivationRecordPresent(recordID) || RequestRegistryUpdate(recordID, (short) 1);
        }

        public override bool DeleteDeactivationRecord(string recordID)
        {
            // Returns true when there is nothing to remove; otherwise writes 0 rather than
            // deleting the value, which IsDeactivationRecordPresent also reads as absent.
            return !IsDeactivationRecordPresent(recordID) || RequestRegistryUpdate(recordID, (short) 0);
        }

        public override bool IsDeactivationRecordPresent(string recordID)
        {
            object val = RegistryHelper.GetRegistryValueEx(RegistryStoragePath, recordID, 0) ?? 0;
            // Only an int equal to 1 counts, so a missing value (defaulted to 0) or a value of any
            // other type reads as not present.
            return (val is int) && (((int) val) == 1);
        }

        public override bool Load()
        {
            string licenseCode = GetCurrentLicenseCode();
            bool success = !string.IsNullOrEmpty(licenseCode);
            // LicenseCode is assigned even on failure, so a missing registry value leaves it as an
            // empty string.
            LicenseCode = licenseCode;

            if (!success)
            {
                Log.Write.Debug("License key was not loaded.");
            }

            return success;
        }

        public override bool Save()
        {
            // Skips writing when the registry already holds the same code, which avoids an
            // elevation prompt on every save.
            if (IsCurrentLicenseCodePersisted())
            {
                return true;
            }

            // Throws FormatException if LicenseCode is not valid Base64; this method does not
            // catch it.
            byte[] codeBytes = Convert.FromBase64String(LicenseCode);

            // The empty record id targets the key's default value. Reading the value back confirms
            // the write, because the elevated path only reports the helper's exit code.
            bool success = (RequestRegistryUpdate("", codeBytes)
                            && IsCurrentLicenseCodePersisted());

            if (!success)
            {
                Log.Write.Warn("License code was not saved (not enough permission or internal error).");
            }

            return success;
        }

        private bool IsCurrentLicenseCodePersisted()
        {
            return LicenseCode == GetCurrentLicenseCode();
        }

        /// <summary>
        /// Wraps the short in a JSON object and marks the record as a DWORD, then encrypts it so it
        /// can be passed to the helper.
        /// </summary>
        private string BuildRegistryRecord(string recordID, short value)
        {
            var registryRecord = new RegistryRecord
            {
                path = RegistryStoragePath,
                key = recordID,
                valueType = RegistryValueType.DWord,
                valueJson = JsonConvert.SerializeObject(
                    new RegistryValueShort
                    {
                        Value = value
                    })
            };

            var encryptedRecord = PackRegistryRecord(registryRecord);
            return encryptedRecord;
        }

        private string BuildRegistryRecord(string recordID, byte[] value)
        {
            var registryRecord = new RegistryRecord
            {
                path = RegistryStoragePath,
                key = recordID,
                valueType = RegistryValueType.Binary,
                valueJson = JsonConvert.SerializeObject(
                    new RegistryValueBinary
                    {
                        Value = value
                    })
            };

            var encryptedRecord = PackRegistryRecord(registryRecord);
            return encryptedRecord;
        }

        /// <summary>
        /// In current-user mode the value is written in-process; otherwise the helper's result is
        /// returned as is.
        /// </summary>
        private bool RequestRegistryUpdate(string recordID, short value)
        {
            bool result;
            if (_currentUserRunOnly)
            {
                try
                {
                    RegistryHelper.SetRegistryValueEx(RegistryStoragePath, recordID, value, RegistryValueKind.DWord);
                    result = true;
                }
                catch (Exception e)
                {
                    Log.Write.Fatal("Deactivation record could not be updated.", e);
                    result = false;
                }
            }
            else
            {
                string record = BuildRegistryRecord(recordID, value);
                return RequestRegistryUpdateWithUAC(record);
            }
            return result;
        }

        /// <summary>
        /// Same flow as the short overload, but the value is stored as REG_BINARY, which Save uses
        /// for the license bytes.
        /// </summary>
        private bool RequestRegistryUpdate(string recordID, byte[] value)
        {
            bool result;
            if (_currentUserRunOnly)
            {
                try
                {
                    RegistryHelper.SetRegistryValueEx(RegistryStoragePath, recordID, value, RegistryValueKind.Binary);
                    result = true;
                }
                catch (Exception e)
                {
                    Log.Write.Fatal("Deactivation record could not be updated.", e);
                    result = false;
                }
            }
            else
            {
                string record = BuildRegistryRecord(recordID, value);
                return RequestRegistryUpdateWithUAC(record);
            }
            return result;
        }

        private bool RequestRegistryUpdateWithUAC(string record)
        {
            // The helper executable is expected in the same folder as the calling assembly.
            string assemblyLocation = Assembly.GetCallingAssembly().Location;
            // The "runas" verb asks Windows to run the helper elevated, so the user may see a UAC
            // prompt.
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(Path.GetDirectoryName(assemblyLocation),
                    "LicensingSettingsAccess.exe"),
                Arguments = record,
                CreateNoWindow = false,
                Verb = "runas"
            };

            try
            {
                Process proc = Process.Start(startInfo);
                if (proc != null)
                {
                    // Blocks until the helper exits; exit code 0 is the only result treated as
                    // success.
                    proc.WaitForExit();
                    return proc.ExitCode == 0;
                }
                return false;
            }
            catch (Exception e)
            {
                // A declined UAC prompt or a missing helper surfaces here as an exception and is
                // reported as failure.
                Log.Write.Error("Registry update failed.", e);
                return false;
            }
        }

        private static string PackRegistryRecord(RegistryRecord record)
        {
            // The record goes through JSON, then UTF-8, then the 4096 key-size encryptor, then
            // Base64, so it travels as one command-line argument with no spaces.
            string recordJson = JsonConvert.SerializeObject(record);
            var recordBytes = System.Text.Encoding.UTF8.GetBytes(recordJson);
            var encryptedRecordBytes = EncryptionHelper.GetEncryptor(EncryptionHelper.KeySize.Key4096).Encrypt(recordBytes);
            var encryptedRecord = System.Convert.ToBase64String(encryptedRecordBytes);
            return encryptedRecord;
        }

        private string GetCurrentLicenseCode()
        {
            var valObj = RegistryHelper.GetRegistryValueEx(RegistryStoragePath, "", null);
            // A missing value or one that is not binary becomes an empty array, so the result is
            // an empty string rather than null.
            byte[] val = valObj as byte[] ?? new byte[0];
            try
            {
                string licenseCode = Convert.ToBase64String(val);
                return licenseCode;
            }
            catch (Exception e)
            {
                Log.Write.Warn("License key was loaded but its format is not correct.", e);
                return null;
            }
        }

        /// <summary>
        /// A status counts as belonging to a group when it shares at least one flag with any member
        /// of the group.
        /// </summary>
        private static readonly LicenseStatus[] _expiredStatuses = new[]
        {
            LicenseStatus.Expired, LicenseStatus.CumulativeRunTimeExceeded,
            LicenseStatus.ExecutionsExceeded, LicenseStatus.InstancesExceeded,
            LicenseStatus.RunTimeExceeded, LicenseStatus.UniqueUsageDaysExceeded, LicenseStatus.UsageDaysExceeded
        };

        private static readonly LicenseStatus[] _dateTamperStatuses = new[]
        {
            LicenseStatus.EvaluationlTampered, LicenseStatus.DateRollbackDetected
        };

        private static readonly LicenseStatus[] _tamperedStatuses = new[]
        {
            LicenseStatus.RemoteSessionDetected, LicenseStatus.DebuggerDetected,
            LicenseStatus.CryptoLicensingModuleTampered, LicenseStatus.LicenseServerMachineCodeInvalid,
            LicenseStatus.UsageModeInvalid
        };

        /// <summary>
        /// Set only by UpdateRegistryPath; until then it is false, so writes take the elevated
        /// helper path.
        /// </summary>
        private bool _currentUserRunOnly;
    }
}
