/*
 * Keeps four per-application settings in an XML file under either the shared or the per-user
 * application data folder, as the configuration chooses, and resolves licensing service addresses
 * from configuration or a machine-wide registry key. Each property getter reloads the file first,
 * and each setter writes the whole settings object back. Load and save failures are logged or
 * ignored and never thrown to the caller. When the settings folder can't be created or inspected,
 * an elevated helper is started without waiting for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Xml.Serialization;
using Microsoft.Win32;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI;

namespace NormeRex.Desktop.Licensing
{
    /// <summary>
    /// Represents local per machine or per user application settings
    /// </summary>
    internal class LocalSettings
    {
        private const string SettingsRelativePath = @"NormeRex/Licensing/";

        private const string CommonSettingsRegistryPath = @"HKEY_LOCAL_MACHINE\Software\NormeRex\DesktopCommon";

        private readonly ClientLicensingConfiguration _configuration;

        /// <summary>
        /// Both base folders are resolved once per process, when the type is first used.
        /// </summary>
        private static readonly string LocalMachineSettingsPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                SettingsRelativePath);
        private static readonly string CurrentUserSettingsPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                SettingsRelativePath);

        /// <summary>
        /// These defaults stay in effect until a settings file has been read successfully.
        /// </summary>
        private SettingsData _currentSettings = new SettingsData();

        public LocalSettings(ClientLicensingConfiguration configuration)
        {
            _configuration = configuration;
        }

        public string DeactivationCode
        {
            get
            {
                Down();
                return _currentSettings.DeactivationCode;
            }
            // The setter does not reload first, so it writes all four values from memory and can
            // overwrite changes made to the file since the last read.
            set
            {
                _currentSettings.DeactivationCode = value;
                Up();
            }
        }

        public DateTime? ActivationDate
        {
            get
            {
                Down();
                return _currentSettings.ActivationDate;
            }
            set
            {
                _currentSettings.ActivationDate = value;
                Up();
            }
        }

        public bool DismissRegistrationDialog
        {
            get
            {
                Down();
                return _currentSettings.DismissRegistrationDialog;
            }
            set
            {
                _currentSettings.DismissRegistrationDialog = value;
                Up();
            }
        }

        public bool HideRegistrationLink
        {
            get
            {
                Down();
                return _currentSettings.HideRegistrationLink;
            }
            set
            {
                _currentSettings.HideRegistrationLink = value;
                Up();
            }
        }

        private void Down()
        {
            Stream stream = null;
            try
            {
                string settingsPath = GetSettingsPath();
                if (!File.Exists(settingsPath))
                {
                    // A missing file leaves the in-memory values unchanged, so the defaults are
                    // returned.
                    return;
                }

                stream = File.Open(settingsPath, FileMode.Open, FileAccess.Read);

                var deserializer = new XmlSerializer(typeof (SettingsData));
                var deserialized = deserializer.Deserialize(stream) as SettingsData;

                // If deserialization yields nothing, the previous values are kept.
                if (deserialized != null)
                {
                    _currentSettings = deserialized;
                }
            }
            catch (Exception e)
            {
                Log.Write.Error("Local settings file downloading failed.", e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        private void Up()
        {
            // The elevation request made here is not awaited, so the write below can still fail;
            // such failures are then silently ignored.
            ValidateAccess();

            Stream stream = null;
            try
            {
                // FileMode.Create truncates any existing file, so the file always holds exactly
                // one serialized object.
                stream = File.Open(GetSettingsPath(), FileMode.Create, FileAccess.Write);

                var serializer = new XmlSerializer(typeof (SettingsData));
                serializer.Serialize(stream, _currentSettings);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (Exception e)
            {
                Log.Write.Error("Local settings could not be saved.", e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        private void ValidateAccess()
        {
            try
            {
                string settingsPath = GetSettingsPath();
                string directoryPath = Path.GetDirectoryName(settingsPath) ?? "";
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                // Reading the directory's ACL works as an access probe: if it throws, the catch
                // below requests elevated access.
                DirectorySecurity security = Directory.GetAccessControl(directoryPath);
            }
            catch (Exception e)
            {
                Log.Write.Info("Unable to get access a local settings file from the main process.", e);
                RequestDirectoryAccessWithUAC();
            }
        }

        /// <summary>
        /// Starts the helper with no arguments and does not wait for it or check its exit code.
        /// </summary>
        private static void RequestDirectoryAccessWithUAC()
        {
            try
            {
                string assemblyLocation = Assembly.GetCallingAssembly().Location;
                string directory = Path.GetDirectoryName(assemblyLocation) ?? "";
                var startInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(directory,
                        "LicensingSettingsAccess.exe"),
                    CreateNoWindow = true,
                    Verb = "runas",
                };

                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                Log.Write.Error("Unable to get access control over the settings directory using UAC.", e);
            }
        }

        /// <summary>
        /// For example, per-machine mode gives CommonApplicationData, then NormeRex/Licensing, then
        /// the application id, then settings.xml.
        /// </summary>
        private string GetSettingsPath()
        {
            string localPath = null;

            localPath = _configuration.CurrentUserRunOnly
                ? CurrentUserSettingsPath
                : LocalMachineSettingsPath;

            return Path.Combine(localPath,
                _configuration.ApplicationId.ToString(),
                "settings.xml");
        }

        private static string GetRegistryValue(string key, string defaultValue = null)
        {
            // Registry.GetValue returns null when the key is missing and the default when the
            // value is missing; the fallback covers both. A non-string value makes the cast throw.
            var result = (string)(Registry.GetValue(CommonSettingsRegistryPath, key, defaultValue) ?? defaultValue);
            return result;
        }

        private static string GetLicensingServiceHostRegistryValue()
        {
            var result = GetRegistryValue("LicensingServiceHost", "http://normerex.net/");
            return result;
        }

        internal string LicensingServiceHost
        {
            get
            {
                // A null or empty configured host falls back to the registry, and then to the
                // built-in default host.
                if (string.IsNullOrEmpty(_configuration.LicensingServiceHost))
                {
                    return GetLicensingServiceHostRegistryValue();
                }
                return _configuration.LicensingServiceHost;
            }
        }

        internal bool DisableInternetAccess
        {
            get
            {
                // A configured value always wins; the registry is read only when the configuration
                // leaves it null.
                return _configuration.DisableInternetAccess ?? GetDisableInternetAccessRegistryValue();
            }
        }

        private static bool GetDisableInternetAccessRegistryValue()
        {
            var value = Registry.GetValue(CommonSettingsRegistryPath, "DisableInternetAccess", 0);
            // Only a DWORD equal to 1 disables access; a string such as "1" reads as false.
            var intValue = (value == null) ? 0 : ((value is int) ? (int) value : 0);
            return intValue == 1;
        }

        public string LicenseWebServiceUri
        {
            get
            {
                var licensingServicePath = GetRegistryValue("LicensingServicePath", "LicensingWebService.asmx/");
                // Host and path are concatenated as they are, so the host must end with a slash
                // for the default path to join correctly.
                var result = LicensingServiceHost + licensingServicePath;
                return result;
            }
        }

        public string LicenseWebsiteUri
        {
            get
            {
                // Built the same way as LicenseWebServiceUri, using a separate registry path value
                // with its own default.
                var licensingWebsitePath = GetRegistryValue("LicensingWebsitePath", "l/");
                var result = LicensingServiceHost + licensingWebsitePath;
                return result;
            }
        }
    }
}
