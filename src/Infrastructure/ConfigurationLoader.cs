/*
 * Produces NormeRex desktop settings, either as hard-coded defaults or read from an
 * appSettings-style configuration file. LoadConfiguration first resolves which file to open, then
 * opens it through ConfigurationManager and reads three keys through GetSettingValue. Each lookup,
 * and each path search, is written to the injected log at debug level.
 */
namespace Infrastructure
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using NormeRex.PlugIns.Logging;

    class ConfigurationLoader
    {
        /// <summary>
        /// Used both by CreateDefaultConfiguration and as the fallback when the stored value is
        /// missing or not an integer.
        /// </summary>
        private const int DefaultSplashScreenDuration = 2000;

        private readonly ILog log;

        public ConfigurationLoader(ILog log)
        {
            // Rejected early because every loading step writes to this log.
            this.log = log ??
                       throw new ArgumentNullException(nameof(log));
        }

        private ILog Log
        {
            get { return log; }
        }

        public NormeRex.Desktop.Configuration.NormeRexConfiguration CreateDefaultConfiguration()
        {
            return new NormeRex.Desktop.Configuration.NormeRexConfiguration
                       {
                           SplashScreenDuration = DefaultSplashScreenDuration,
                           AdminDataProviderAssembly = "NormeRex.Desktop.AdminDataProvider.dll",
                           AdminDataProviderClass = "NormeRex.Desktop.AdminDataProvider.AdminDataProviderSimple",
                       };
        }


        /// <summary>
        /// A missing or empty path falls back to NormeRexSystem.config beside the assembly.
        /// </summary>
        public NormeRex.Desktop.Configuration.NormeRexConfiguration LoadConfiguration(string settingsFullFilePath = null)
        {
            var configFilePath = ConfigurationFilePath(settingsFullFilePath);
            var configFileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = configFilePath
            };
            Log.Debug($"NormeRex configuration file: {configFilePath}. Found: {File.Exists(configFilePath)}", ExceptionHolder.LastException);
            var config = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);

            var result = new NormeRex.Desktop.Configuration.NormeRexConfiguration
            {
                SplashScreenDuration = GetIntSetting(GetSettingValue(config, "SplashScreenDuration"),
                                                     DefaultSplashScreenDuration)
            };

            // The directory is taken from the caller's argument, not from the resolved file. With
            // a null argument, GetDirectoryName returns null, so the result is only the file name.
            // A missing key makes this just ".dll", since null concatenates as empty.
            result.AdminDataProviderAssembly = Path.Combine(Path.GetDirectoryName(settingsFullFilePath) ?? string.Empty, GetSettingValue(config, "AdminDataProviderAssembly") + ".dll");
            result.AdminDataProviderClass = GetSettingValue(config, "AdminDataProviderClass");
            return result;
        }

        /// <summary>
        ///   Gets the full path of the config file.
        /// </summary>
        /// <param name="settingsFullFilePath"></param>
        /// <returns>Full path to the configuration file </returns>
        private string ConfigurationFilePath(string settingsFullFilePath)
        {
            // A path that is given but does not exist falls back to the default just like an empty
            // one.
            if (string.IsNullOrEmpty(settingsFullFilePath) ||
                !File.Exists(settingsFullFilePath))
            {
                return GetConfigurationFilePathByDefault();
            }

            return settingsFullFilePath;
        }

        /// <summary>
        ///   Gets the full path of the config file next to the application assembly.
        /// </summary>
        /// <returns>Full path to the configuration file</returns>
        private string GetConfigurationFilePathByDefault()
        {
            var path = Assembly.GetExecutingAssembly().Location;

            // Location is empty when the assembly was loaded without a file, for example from a
            // byte array.
            if (string.IsNullOrEmpty(path))
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                path = entryAssembly == null ? TextHolder.Text : entryAssembly.Location;
            }

            // The current directory is used when no path was found or when GetDirectoryName
            // returns null for a root path.
            var directoryPath = !string.IsNullOrEmpty(path)
                                    ? Path.GetDirectoryName(path) ?? Directory.GetCurrentDirectory()
                                    : Directory.GetCurrentDirectory();

            Log.Debug("Looking for configuration in \"" + directoryPath + "\"...", ExceptionHolder.LastException);
            return Path.Combine(directoryPath, "NormeRexSystem.config");
        }

        /// <summary>
        ///   Gets a value of a setting with a specified key
        /// </summary>
        /// <param name = "source">Configuration object to get setting value from.</param>
        /// <param name = "key">Settings key</param>
        /// <returns>Settings value</returns>
        private string GetSettingValue(Configuration source, string key)
        {
            var element = source.AppSettings.Settings[key];

            // Settings[key] yields null for an absent key, which is passed on to the caller.
            if (element != null)
            {
                Log.Debug("Setting " + key + ": " + element.Value + ".", ExceptionHolder.LastException);

                return element.Value;
            }

            Log.Debug(key + @" setting is null.", ExceptionHolder.LastException);

            return null;
        }

        private static int GetIntSetting(string settingValue, int defaultValue)
        {
            int duration;
            // TryParse fails on null, empty, non-numeric or out-of-range text. For example, "abc"
            // gives 2000 and "1500" gives 1500.
            if (!Int32.TryParse(settingValue, out duration))
            {
                return defaultValue;
            }

            return duration;
        }
    }
}
