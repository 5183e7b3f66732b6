/*
 * Backs the security settings declared by RegistrySettingsBase with one settings location, passing
 * each typed read and write straight through to it. Password values are turned into bytes and back
 * through a PasswordEncryptor. The internal constructor takes a storage object and uses its
 * machine-level MAD security location; the protected one accepts any location. Decryption failures
 * are logged and replaced by the caller's fallback.
 */
using Metadata;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using System;

namespace NormeRex.Desktop.Security
{
    public class Registry : RegistrySettingsBase
    {
        /// <summary>
        /// A null storage throws ArgumentNullException inside GetPrimitiveLocation. This happens
        /// while the chained constructor's argument is being evaluated, before the protected
        /// constructor runs.
        /// </summary>
        internal Registry(IPrimitiveStorage storage, ILog log) : this(GetPrimitiveLocation(storage), log)
        { }

        protected Registry(IPrimitiveLocation settings, ILog log)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            Log = log ?? throw new ArgumentNullException("log");
            // Log must be assigned before this line, because the encryptor is given it.
            StringEncryptor = new PasswordEncryptor(Log);
        }

        private static IPrimitiveLocation GetPrimitiveLocation(IPrimitiveStorage storage)
        {
            return storage == null
                ? throw new ArgumentNullException("storage")
                : storage.Machine.MAD.Security;
        }

        private IPrimitiveLocation Settings { get;  }
        private ILog Log { get; }
        private PasswordEncryptor StringEncryptor { get; }

        protected override string DecryptOrDefault(byte[] value, string fallbackValue)
        {
            // A missing value returns the fallback without logging; only a failed decryption is
            // logged.
            if (value == null)
            {
                return fallbackValue;
            }
            try
            {
                return StringEncryptor.Decrypt(value);
            }
            catch (Exception exception)
            {
                Log.Error("Unable to decrypt current Excel protection password. Byte hash: " + Convert.ToBase64String(value), exception);
                return fallbackValue;
            }
        }

        protected override byte[] Encrypt(string value)
        {
            // Null and empty strings both become null bytes. DecryptOrDefault maps null bytes to
            // the fallback, so clearing a password reads back as the fallback if storage returns
            // null for that key.
            return string.IsNullOrEmpty(value) ? null : StringEncryptor.Encrypt(value);
        }

        protected override string GetString(string key, string defaultValue = "")
        {
            return Settings.GetString(key, defaultValue);
        }

        protected override void SetString(string key, string value)
        {
            // Null is stored as an empty string. Because GetString also defaults to "", a string
            // property set to null reads back as "".
            Settings.SetString(key, value ?? "");
        }

        protected override bool GetBool(string key, bool defaultValue = false)
        {
            return Settings.GetBool(key, defaultValue);
        }

        protected override void SetBool(string key, bool value)
        {
            Settings.SetBool(key, value);
        }

        protected override int GetInt(string key, int defaultValue = 0)
        {
            return Settings.GetInt(key, defaultValue);
        }

        protected override void SetInt(string key, int value)
        {
            Settings.SetInt(key, value);
        }

        protected override byte[] GetBinary(string key, byte[] defaultValue = null)
        {
            return Settings.GetBinary(key, defaultValue);
        }

        protected override void SetBinary(string key, byte[] value)
        {
            Settings.SetBinary(key, value);
        }
    }
}
