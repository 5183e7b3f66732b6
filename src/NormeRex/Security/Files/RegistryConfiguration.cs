using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Metadata;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
    /// <summary>
    /// The registry-held security settings kept in a configuration file's appSettings (one key/value pair a setting),
    /// as a configuration export writes them (<see cref="ConfigurationExporter" />) and a backup reads them
    /// (<see cref="BackupConfigurationSourceProvider" />). Passwords are stored encrypted as the registry stores them
    /// (NormeRex.Desktop.Security.Registry), as Base64 text.
    /// </summary>
    public class RegistryConfiguration : RegistrySettingsBase
    {
        private readonly configuration configuration;
        private readonly ILog log;
        private PasswordEncryptor encryptor;

        public RegistryConfiguration(configuration configuration, ILog log)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>Made when a password is first stored or read, so settings without passwords need no key.</summary>
        private PasswordEncryptor Encryptor => encryptor ?? (encryptor = new PasswordEncryptor(log));

        protected override string GetString(string key, string defaultValue = "")
        {
            return Find(key)?.value ?? defaultValue;
        }

        protected override void SetString(string key, string value)
        {
            var setting = Find(key);
            if (setting == null)
            {
                setting = new add { key = key };
                configuration.appSettings = (configuration.appSettings ?? new add[0]).Concat(new[] { setting }).ToArray();
            }

            setting.value = value ?? "";
        }

        protected override bool GetBool(string key, bool defaultValue = false)
        {
            return bool.TryParse(GetString(key, null), out var value) ? value : defaultValue;
        }

        protected override void SetBool(string key, bool value)
        {
            SetString(key, value.ToString());
        }

        protected override int GetInt(string key, int defaultValue = 0)
        {
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        protected override void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        protected override byte[] GetBinary(string key, byte[] defaultValue = null)
        {
            var text = GetString(key, null);
            return string.IsNullOrEmpty(text) ? defaultValue : Convert.FromBase64String(text);
        }

        protected override void SetBinary(string key, byte[] value)
        {
            SetString(key, value == null ? "" : Convert.ToBase64String(value));
        }

        protected override byte[] Encrypt(string value)
        {
            return string.IsNullOrEmpty(value) ? null : Encryptor.Encrypt(value);
        }

        protected override string DecryptOrDefault(byte[] value, string fallbackValue)
        {
            if (value == null)
            {
                return fallbackValue;
            }

            try
            {
                return Encryptor.Decrypt(value);
            }
            catch (Exception exception)
            {
                log.Error("Unable to decrypt a password of the security configuration.", exception);
                return fallbackValue;
            }
        }

        private add Find(string key)
        {
            return (configuration.appSettings ?? Enumerable.Empty<add>()).FirstOrDefault(setting => setting.key == key);
        }
    }
}
