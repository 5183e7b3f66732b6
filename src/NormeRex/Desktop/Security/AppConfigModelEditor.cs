using System;
using System.Linq;
using Metadata;
using NormeRex.PlugIns.Configuration;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Provides the functionality for retrieving and setting the application's configuration settings.
    /// </summary>
    public class AppConfigModelEditor : IPrimitiveLocation
    {
        /// <summary>
        /// All reads and writes go straight to this wrapped configuration object, so changes show
        /// up in it at once.
        /// </summary>
        private readonly configuration configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppConfigModelEditor"/> class.
        /// </summary>
        public AppConfigModelEditor(configuration configuration)
        {
            if(configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            this.configuration = configuration;
        }

        private configuration Configuration
        {
            get { return this.configuration; }
        }
        private add[] AppSettings
        {
            get
            {
                var settings = this.Configuration;
                var appSettings = settings.appSettings;
                // A missing appSettings array is replaced by an empty one and stored back, so the
                // lookups and Concat below never see null.
                if (appSettings == null)
                    appSettings = settings.appSettings = Array.Empty<add>();

                return appSettings;
            }
            set
            {
                this.Configuration.appSettings = value;
            }
        }

        /// <summary>
        /// Gets the primitive location for the specified subfolder; the app settings are flat, so this is always the current instance.
        /// </summary>
        /// <param name="subFolder">The subfolder.</param>
        public IPrimitiveLocation this[string subFolder]
        {
            // The subfolder is ignored, so every subfolder shares one flat key space and the same
            // key in two subfolders is the same setting.
            get { return this; }
        }

        #region IPrimitiveLocation Implementation

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="fallbackValue">The fallback value.</param>
        public string GetString(string key, string fallbackValue = "")
        {
            // Even a read creates the entry when the key is missing, so reading adds a key with a
            // null value to the configuration; that null value then yields the fallback.
            return this.GetOrCreateAppSetting(key).value ?? fallbackValue;
        }
        /// <summary>
        /// Sets the string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetString(string key, string value)
        {
            this.GetOrCreateAppSetting(key).value = value;
        }
        /// <summary>
        /// Gets the integer.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="fallbackValue">The fallback value.</param>
        public int GetInt(string key, int fallbackValue = 0)
        {
            // Empty, non-numeric or out-of-range text yields the fallback; for example "abc" or
            // "3000000000" both return fallbackValue.
            return this.ParseInt(this.GetOrCreateAppSetting(key).value, fallbackValue);
        }
        /// <summary>
        /// Sets the integer.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetInt(string key, int value)
        {
            this.GetOrCreateAppSetting(key).value = this.ToString(value);
        }
        /// <summary>
        /// Gets the bool.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="fallbackValue">if set to <c>true</c> [fallback value].</param>
        public bool GetBool(string key, bool fallbackValue = false)
        {
            // Booleans are stored as integers, so "0" reads as false and any other integer, such
            // as "5", as true; unparsable text gives the fallback.
            return this.GetInt(key, fallbackValue ? 1 : 0) != 0;
        }
        /// <summary>
        /// Sets the bool.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetBool(string key, bool value)
        {
            this.SetInt(key, value ? 1 : 0);
        }
        /// <summary>
        /// Gets the binary.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="fallbackValue">The fallback value.</param>
        public byte[] GetBinary(string key, byte[] fallbackValue = null)
        {
            return this.ParseBase64Binary(this.GetOrCreateAppSetting(key).value, fallbackValue);
        }
        /// <summary>
        /// Sets the binary.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetBinary(string key, byte[] value)
        {
            // A null array is stored as a null value, so a later GetBinary returns its fallback.
            this.GetOrCreateAppSetting(key).value = this.ToBase64(value);
        }
        /// <summary>
        /// Deletes the value.
        /// </summary>
        /// <param name="key">The key.</param>
        public void DeleteValue(string key)
        {
            // The entry is kept and only its value is overwritten; a missing key is not created
            // here.
            var setting = this.FindAppSetting(key);
            if (setting != null)
                setting.value = StringHolder.Value;
        }

        #endregion
        #region AppConfig Implementation

        /// <summary>
        /// Keys are matched with Str.Cmpi; a new entry is appended at the end of a new array rather
        /// than inserted into the old one.
        /// </summary>
        private add GetOrCreateAppSetting(string key)
        {
            var setting = this.FindAppSetting(key);

            if (setting != null)
                return setting;

            setting = new add()
            {
                key = key,
            };

            var existingAppSettings = this.AppSettings;
            var newAppSettings = new[] { setting };

            // The whole array is replaced because arrays cannot grow; the entry returned is the
            // same object placed in the new array, so setting its value updates the configuration.
            this.AppSettings = existingAppSettings.Concat(newAppSettings).ToArray();

            return setting;
        }
        private add FindAppSetting(string key)
        {
            var config = this.AppSettings;
            // If duplicate keys exist, only the first match is ever read or written.
            return config.FirstOrDefault(s => Str.Cmpi(s.key, key));
        }

        #endregion
        #region Helper Methods

        private string ToString(int value)
        {
            // Invariant culture keeps the stored text the same on every machine locale.
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        private int ParseInt(string value, int fallbackValue)
        {
            return int.TryParse(value, out var result) ? result : fallbackValue;
        }
        private string ToBase64(byte[] value)
        {
            return value == null ? null : Convert.ToBase64String(value);
        }
        private byte[] ParseBase64Binary(string value, byte[] fallbackValue)
        {
            // Null or empty text returns the fallback without decoding; malformed Base64 is caught
            // below and also gives the fallback.
            if (string.IsNullOrEmpty(value))
                return fallbackValue;
            try
            {
                return Convert.FromBase64String(value);
            }
            catch (Exception)
            {
                return fallbackValue;
            }
        }

        #endregion
    }
}   
