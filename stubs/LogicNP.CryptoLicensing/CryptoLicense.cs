// Stand-in for LogicNP CryptoLicensing: it always refuses. No licence validates (Status is never Valid), nothing is
// activated or deactivated, no machine code or key is made and no encryption is done.
using System;

namespace LogicNP.CryptoLicensing
{
    [Flags]
    public enum LicenseStatus
    {
        Valid = 0,
        Expired = 1,
        MachineCodeInvalid = 2,
        SignatureInvalid = 4,
        ExecutionsExceeded = 8,
        UsageDaysExceeded = 16,
        UniqueUsageDaysExceeded = 32,
        RunTimeExceeded = 64,
        CumulativeRunTimeExceeded = 128,
        InstancesExceeded = 256,
        EvaluationlTampered = 512,
        DateRollbackDetected = 1024,
        RemoteSessionDetected = 2048,
        DebuggerDetected = 4096,
        CryptoLicensingModuleTampered = 8192,
        LicenseServerMachineCodeInvalid = 16384,
        UsageModeInvalid = 32768,
        NotValidated = 65536,
        Deactivated = 262144
    }

    public enum SerialValidationResult
    {
        Success,
        Failed,
        NotASerial
    }

    public enum LicenseStorageMode
    {
        None,
        ToFile,
        ToRegistry
    }

    /// <summary>
    /// Stand-in licence: whatever code it holds, its status is SignatureInvalid; every service call and every
    /// activation/deactivation fails.
    /// </summary>
    public class CryptoLicense : IDisposable
    {
        internal const string Refusal = "The licence library is not available here (stand-in): no licence is validated or activated.";

        public CryptoLicense(string validationKey)
        {
        }

        public string LicenseCode { get; set; }

        public string LicenseServiceURL { get; set; }

        public LicenseStorageMode StorageMode { get; set; }

        public string RegistryStoragePath { get; set; }

        public LicenseStatus Status
        {
            get { return LicenseStatus.SignatureInvalid; }
        }

        public string UserData
        {
            get { return null; }
        }

        public byte[] MachineCode
        {
            get { return null; }
        }

        public bool HasDateExpires { get { return false; } }

        public DateTime DateExpires { get { return DateTime.MinValue; } }

        public bool HasMaxUsageDays { get { return false; } }

        public short MaxUsageDays { get { return 0; } }

        public short RemainingUsageDays { get { return 0; } }

        public long Features { get { return 0; } }

        public string GetUserDataFieldValue(string fieldName, string separator)
        {
            return null;
        }

        public virtual bool Load()
        {
            return false;
        }

        public virtual bool Save()
        {
            return false;
        }

        public virtual byte[] GetLocalMachineCode()
        {
            throw new NotSupportedException(Refusal);
        }

        public string GetLocalMachineCodeAsString()
        {
            throw new NotSupportedException(Refusal);
        }

        public virtual bool IsMachineCodeValid()
        {
            return false;
        }

        public virtual bool CreateDeactivationRecord(string recordID)
        {
            return false;
        }

        public virtual bool DeleteDeactivationRecord(string recordID)
        {
            return false;
        }

        public virtual bool IsDeactivationRecordPresent(string recordID)
        {
            return false;
        }

        public string GetAllStatusExceptionsAsString()
        {
            return Refusal;
        }

        /// <summary>Null when the licence service answers; the stand-in has no service.</summary>
        public Exception PingLicenseService()
        {
            return new NotSupportedException(Refusal);
        }

        public SerialValidationResult GetLicenseFromSerial(string serial, string userData)
        {
            LicenseCode = null;
            return SerialValidationResult.Failed;
        }

        /// <summary>The deactivation code, null when deactivation fails (always here).</summary>
        public string DeactivateLocally()
        {
            return null;
        }

        public byte[] DecodeFromBase32String(string text)
        {
            throw new NotSupportedException(Refusal);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Stand-in of the library's encryptor: its keys are not here, so no encryptor is given.
    /// </summary>
    public static class EncryptionHelper
    {
        public enum KeySize
        {
            Large,
            Key512,
            Key4096
        }

        public interface IEncryptor
        {
            byte[] Encrypt(byte[] data);
        }

        public static IEncryptor GetEncryptor(KeySize keySize)
        {
            throw new NotSupportedException(CryptoLicense.Refusal);
        }
    }
}
