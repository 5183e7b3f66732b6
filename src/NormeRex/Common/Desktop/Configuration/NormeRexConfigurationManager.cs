/*
 * Writes one debug log line of environment details and loads three application settings from
 * NormeRexSystem.config. WriteMADInfoInLog fills a single StringBuilder that the WMI helpers
 * append to, while SafeGetValue and the local SafeAppendInfo keep a failing probe from stopping
 * the rest. LoadConfiguration picks a folder, opens the mapped file and reads each setting through
 * GetSetting.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace NormeRex.Common.Desktop.Configuration
{
    public static class NormeRexConfigurationManager
    {
        /// <summary>
        /// This is a relative name, so the file must sit directly in the folder that
        /// LoadConfiguration chooses.
        /// </summary>
        private const string ConfigFilePath = "NormeRexSystem.config";

        /// <summary>
        /// Reports the version of the assembly that calls this method, not the version of this
        /// library.
        /// </summary>
        public static Version GetNormeRexVersion() => Assembly.GetCallingAssembly().GetName().Version;

        public static void WriteMADInfoInLog()
        {
            var logStringBuilder = new StringBuilder();
            var callingAssembly = Assembly.GetCallingAssembly();

            // On any exception this appends the fallback text, or nothing if that text is null.
            // Entries a helper appended before failing stay in place, so the fallback can follow
            // partial output.
            void SafeAppendInfo(Action appendInfo, string unavailableMessage)
            {
                try
                {
                    appendInfo();
                }
                catch
                {
                    logStringBuilder.Append(unavailableMessage ?? string.Empty);
                }
            }

            logStringBuilder
                .Append($"MAD version: {callingAssembly.GetName().Version}")
                .Append($", App name: {callingAssembly.GetName().Name}")
                .Append($", OC: {SafeGetValue(() => RuntimeInformation.OSDescription)} {SafeGetValue(() => RuntimeInformation.OSArchitecture.ToString())}")
                .Append($", OC culture: {CultureInfo.CurrentCulture}")
                .Append($", .NET version: {SafeGetValue(() => RuntimeInformation.FrameworkDescription)}");
            // Each section is guarded on its own, so a WMI error in one section still lets the
            // later sections and the log call run.
            SafeAppendInfo(() => WmiCpuInfo(logStringBuilder), ", CPU unavailable");
            SafeAppendInfo(() => WmiMemoryInfo(logStringBuilder), ", Physical Memory unavailable");
            SafeAppendInfo(() => WmiDriveInfo(logStringBuilder, callingAssembly.Location), ", Drive unavailable");
            Logger.Write.Debug(logStringBuilder.ToString());
        }

        private static void WmiCpuInfo(StringBuilder logStringBuilder)
        {
            using var searcher = new ManagementObjectSearcher("select * from Win32_Processor");
            foreach (var managementObject in searcher.Get())
            {
                var mo = (ManagementObject)managementObject;
                logStringBuilder.Append($", {mo["Name"]} ({mo["Manufacturer"]}), Clock Speed: {mo["MaxClockSpeed"]}");
            }
        }

        private static void WmiMemoryInfo(StringBuilder logStringBuilder)
        {
            using var searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");
            foreach (var managementObject in searcher.Get())
            {
                var mo = (ManagementObject)managementObject;
                // Appends one entry per Win32_PhysicalMemory instance. Convert.ToInt64 turns a
                // missing Capacity into 0 instead of throwing.
                logStringBuilder.Append($", {mo["Name"]} ({mo["Manufacturer"]}), Capacity: {Logger.GetMemSizeFormatted(Convert.ToInt64(mo["Capacity"]))}b");
            }
        }

        private static void WmiDriveInfo(StringBuilder logStringBuilder, string callingAssemblyLocation)
        {
            // Takes the text before the first colon, so C:\App\x.dll gives C. If DriveInfo rejects
            // the result, SafeAppendInfo logs ", Drive unavailable" instead.
            var driveLetter = $"{callingAssemblyLocation}".Split(':')[0];
            var driveInfo = new DriveInfo(driveLetter);
            logStringBuilder.Append($", {Logger.GetMemSizeFormatted(driveInfo.AvailableFreeSpace)} of {Logger.GetMemSizeFormatted(driveInfo.TotalSize)} available on drive {driveInfo.Name}");
        }

        public static NormeRexConfiguration LoadConfiguration(string folder = null)
        {
            // A missing or nonexistent folder falls back to this library's directory, then to the
            // entry assembly's directory, and lastly to the current directory.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                var executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
                if (string.IsNullOrEmpty(executingAssemblyLocation))
                {
                    executingAssemblyLocation = Assembly.GetEntryAssembly()?.Location;
                }
                if (string.IsNullOrEmpty(executingAssemblyLocation))
                {
                    folder = Directory.GetCurrentDirectory();
                }
                else
                {
                    folder = Path.GetDirectoryName(executingAssemblyLocation) ?? Directory.GetCurrentDirectory();
                }
            }
            Logger.Write.DebugFormat("Looking for configuration in \"{0}\"...", folder);

            var configPath = Path.Combine(folder, ConfigFilePath);
            var fileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = configPath
            };
            // The existence check is only logged, and loading continues either way.
            Logger.Write.DebugFormat("NormeRex configuration file: {0}. Found: {1}", configPath, File.Exists(configPath));
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            // A missing or non-numeric SplashScreenDuration gives 2000. The assembly path joins
            // the folder, the setting and .dll: "Admin" in C:\App gives C:\App\Admin.dll, and a
            // missing setting gives C:\App\.dll.
            return new NormeRexConfiguration
            {
                SplashScreenDuration = GetIntValue(GetSetting(configuration, "SplashScreenDuration"), 2000),
                AdminDataProviderAssembly = Path.Combine(folder, GetSetting(configuration, "AdminDataProviderAssembly") + ".dll"),
                AdminDataProviderClass = GetSetting(configuration, "AdminDataProviderClass")
            };
        }

        /// <summary>
        /// Returns the appSettings value, or null when the key is absent, and logs which of the two
        /// cases occurred.
        /// </summary>
        private static string GetSetting(System.Configuration.Configuration configuration, string settingName)
        {
            var setting = configuration.AppSettings.Settings[settingName];
            if (setting != null)
            {
                Logger.Write.DebugFormat("Setting {0}: {1}.", settingName, setting.Value);
                return setting.Value;
            }

            Logger.Write.DebugFormat("{0} setting is null.", settingName);
            return null;
        }

        /// <summary>
        /// "1500" gives 1500, while null, "abc" or a number beyond the int range gives
        /// deafaultValue.
        /// </summary>
        private static int GetIntValue(string setting, int deafaultValue)
        {
            int result;
            return int.TryParse(setting, out result) ? result : deafaultValue;
        }

        /// <summary>
        /// Any exception from the delegate becomes "N/A", so the result can go straight into log
        /// text.
        /// </summary>
        internal static string SafeGetValue(Func<string> function)
        {
            try
            {
                return function.Invoke();
            }
            catch
            {
                return "N/A";
            }
        }
    }
}
