using System;
using System.Globalization;
using System.Linq;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Data.Helpers
{
    /// <summary> Extension methods for Configuration. </summary>
    /// <remarks> More specifically, this is the File-based API. </remarks>
    public static class ConfigurationExtensions
    {
        /// <summary> Parse as Int32 value of the AppSettings key. </summary>
        public static int ParseInt(this configuration configuration, string key, int fallback = 0)
        {
            // Invariant culture keeps parsing the same on every machine locale, e.g. "1234" always
            // gives 1234.
            return configuration.GetParsedValue(key, s => int.Parse(s, CultureInfo.InvariantCulture), fallback);
        }

        /// <summary> Parse as Boolean value of the AppSettings key. </summary>
        public static bool ParseBool(this configuration configuration, string key, bool fallback = false)
        {
            return configuration.GetParsedValue(key, bool.Parse, fallback);
        }

        #region " PRIVATE "

        /// <summary>
        /// Any exception from parse, including a missing key (null passed to int.Parse or
        /// bool.Parse), yields defaultValue, so callers cannot tell "absent" from "malformed".
        /// </summary>
        private static T GetParsedValue<T>(this configuration configuration, string key, Func<string, T> parse, T defaultValue)
        {
            var value = GetValueOrDefault(configuration, key);
            try
            {
                return parse(value);
            }
            catch (NullReferenceException)
            {
            }
            catch (FormatException)
            {
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }

        /// <summary> Gets configuration value by its key, or defaultValue if empty or missing </summary>
        /// <remarks> Should not be used for critical data. </remarks>
        public static string GetValueOrDefault(this configuration configuration, string key,
            string defaultValue = null)
        {
            // A null configuration throws here, while a missing key only returns the default.
            configuration.ThrowIfNull();
            var element = configuration.FindSetting(key);
            return element?.value ?? defaultValue;
        }

        /// <summary> Sets or updates the configuration value corresponding to the specified key. </summary>
        public static void CreateOrUpdate(this configuration configuration, string key, string value)
        {
            configuration.ThrowIfNull();
            var element = configuration.FindSetting(key);
            if (element is null)
            {
                element = new add {key = key};
                configuration.AddSetting(element);
            }

            // A null value is stored as "", so a later read returns "" rather than the default.
            element.value = value ?? "";
        }

        /// <summary> Find the add element corresponding to the specified key. </summary>
        private static add FindSetting(this configuration configuration, string key)
        {
            // Keys match ignoring case, so "Timeout" and "TIMEOUT" name the same setting; only the
            // first match is used.
            return configuration?.appSettings?.FirstOrDefault(e =>
                string.Equals(key, e.key, StringComparison.OrdinalIgnoreCase));
        }

        private static void AddSetting(this configuration configuration, add appSetting)
        {
            configuration.EditSettings(elements => elements.Add(appSetting));
        }

        private static void ThrowIfNull(this configuration configuration)
        {
            if (configuration is null) throw new ArgumentNullException("configuration");
        }

        /// <summary> Removes the specified configuration value by its key, if exists. </summary>
        public static void Delete(this configuration configuration, string key)
        {
            configuration.ThrowIfNull();
            var element = configuration.FindSetting(key);
            // Except also collapses duplicate settings that compare equal, and a missing key
            // leaves the array unchanged.
            if (element is object)
                configuration.appSettings = configuration.appSettings.Except(new[] {element}).ToArray();
        }

        /// <summary>
        /// appSettings is an array, so edits go through a list and the array is replaced; a null
        /// array is treated as empty first.
        /// </summary>
        private static void EditSettings(this configuration configuration, Action<System.Collections.Generic.IList<add>> edit)
        {
            if (configuration.appSettings is null) configuration.appSettings = System.Array.Empty<add>();
            var collection = configuration.appSettings.ToList();
            edit(collection);
            configuration.appSettings = collection.ToArray();
        }

        #endregion
    }
}
