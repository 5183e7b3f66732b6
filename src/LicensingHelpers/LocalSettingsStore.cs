using NormeRex.Common;
using NormeRex.Desktop.Licensing;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Serialization;

namespace LicensingHelpers
{
    /// <summary>
    /// Stores user specific licensing information.
    /// </summary>
    internal class LocalSettingsStore
    {

        private readonly IClientLicensingConfiguration _clientLicensingConfiguration;
        private readonly ILog _log;

        private const string SharedFolder = @"NormeRex/Licensing/";

        /// <summary>
        /// The names look swapped: this one points at CommonApplicationData, which is shared by
        /// every user on the machine.
        /// </summary>
        private static readonly string CurrentUserRunOnlyRoamingPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), SharedFolder);

        /// <summary>
        /// This one points at the per-user roaming ApplicationData folder, despite its name.
        /// </summary>
        private static readonly string AllUserRunOnlyRoamingPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SharedFolder);

        /// <summary>
        /// Desktop common registry key
        /// </summary>
        private const string DesktopCommonRegistryKey = @"HKEY_LOCAL_MACHINE\Software\NormeRex\DesktopCommon";

        /// <summary>
        /// Starts empty, so until a settings file is read the getters return null, false and no
        /// date.
        /// </summary>
        private SettingsData _settingsData = new SettingsData();

        public LocalSettingsStore(IClientLicensingConfiguration clientLicensingConfiguration, ILog log)
        {
            _clientLicensingConfiguration = clientLicensingConfiguration ??
                                            throw new ArgumentNullException(nameof(clientLicensingConfiguration));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private ILog Log => _log;

        /// <summary>
        /// Gets or sets the deactivation code.
        /// </summary>
        /// <value>
        /// The deactivation code.
        /// </value>
        public string DeactivationCode
        {
            // Every read goes back to disk first, so a value written by another process is picked
            // up, at the cost of one file open per read.
            get
            {
                SetDataFromLocalFile();
                return _settingsData.DeactivationCode;
            }
            // Every write saves the whole settings object straight away; a failed save is
            // swallowed, so the value may only live in memory.
            set
            {
                _settingsData.DeactivationCode = value;
                SaveLocalSettings();
            }
        }

        /// <summary>
        /// Gets or sets the activation date.
        /// </summary>
        /// <value>
        /// The activation date.
        /// </value>
        public DateTime? ActivationDate
        {
            get
            {
                SetDataFromLocalFile();
                return _settingsData.ActivationDate;
            }
            set
            {
                _settingsData.ActivationDate = value;
                SaveLocalSettings();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [dismiss registration dialog].
        /// </summary>
        /// <value>
        /// <c>true</c> if [dismiss registration dialog]; otherwise, <c>false</c>.
        /// </value>
        public bool DismissRegistrationDialog
        {
            get
            {
                SetDataFromLocalFile();
                return _settingsData.DismissRegistrationDialog;
            }

            set
            {
                _settingsData.DismissRegistrationDialog = value;
                SaveLocalSettings();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hide registration link].
        /// </summary>
        /// <value>
        /// <c>true</c> if [hide registration link]; otherwise, <c>false</c>.
        /// </value>
        public bool HideRegistrationLink
        {
            get
            {
                SetDataFromLocalFile();
                return _settingsData.HideRegistrationLink;
            }

            set
            {
                _settingsData.HideRegistrationLink = value;
                SaveLocalSettings();
            }
        }

        /// <summary>
        /// Leaves the current data as it is when the file is missing, unreadable or does not
        /// deserialize, and logs any failure instead of throwing.
        /// </summary>
        private void SetDataFromLocalFile()
        {
            Stream fileStream = null;

            try
            {
                string settingsDocumentPath = GetLocalSettingsPath();

                if (!File.Exists(settingsDocumentPath))
                    return;

                fileStream = File.Open(settingsDocumentPath, FileMode.Open, FileAccess.Read);

                var serializer = new XmlSerializer(typeof(SettingsData));

                // The "as" cast yields null if the root does not turn into SettingsData; in that
                // case the earlier data is kept.
                var localSettings = serializer.Deserialize(fileStream) as SettingsData;

                if (localSettings != null)
                {
                    _settingsData = localSettings;
                }
            }
            catch (Exception exception)
            {
                Log.Error("Local settings file downloading failed.", exception);
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Rewrites the file in full with FileMode.Create, so the serialized XML replaces any
        /// earlier content.
        /// </summary>
        private void SaveLocalSettings()
        {
            // I know it looks odd to call this first since it is only checking the access, but it is possible
            // that settings were already written by SettingsAccess.exe without access to read them
            SetSettingsDirectoryAccessRights();

            Stream fileStream = null;

            try
            {
                // Gets the path again instead of reusing the one from the access check; both come
                // from the same configuration values.
                fileStream = File.Open(GetLocalSettingsPath(), FileMode.Create, FileAccess.Write);

                var serializer = new XmlSerializer(typeof(SettingsData));

                serializer.Serialize(fileStream, _settingsData);
            }
            catch (IOException)
            {
                // this is thrown if the file is open in another process
            }
            catch (UnauthorizedAccessException)
            {
                // I chose not to track this since the user's right away should have just been elevated
            }
            catch (Exception exception)
            {
                Log.Error("Local settings could not be saved.", exception);
            }
            finally
            {
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Makes sure the settings folder exists and that its ACL can be read; if either step
        /// throws, it starts the elevated helper.
        /// </summary>
        private void SetSettingsDirectoryAccessRights()
        {
            try
            {
                // GetDirectoryName can return null; the empty fallback then makes the calls below
                // throw, which leads to elevation.
                var dir = Path.GetDirectoryName(GetLocalSettingsPath()) ?? "";

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // checks that we have rights to get the access control. In .NET 4.0, this will give a security exception if the user doesn't have rights
                DirectorySecurity acl = Directory.GetAccessControl(dir);
            }
            catch (Exception exception)
            {
                // this is fine...it just means they are not an administrator and won't have rights
                Log.Info("Unable to get access a local settings file from the main process.", exception);

                ElevatePermissionsToSetSettingsData();
            }
        }

        /// <summary>
        /// Starts the helper without waiting for it, so the save that follows may still hit the old
        /// rights and be skipped silently.
        /// </summary>
        private void ElevatePermissionsToSetSettingsData()
        {
            try
            {
                // The helper is looked up beside the calling assembly; if Location is empty, the
                // path falls back to a bare file name.
                var dir = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) ?? "";

                // Process.Start throws if the user cancels the prompt or the file is not there;
                // that is logged and the save still goes ahead.
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.Combine(dir, "LicensingSettingsAccess.exe"),
                    CreateNoWindow = true,
                    Verb = "runas" // this forces the elevation prompt
                });
            }
            catch (Exception exception)
            {
                Log.Error("Unable to get access control over the settings directory using UAC.", exception);
            }
        }

        internal string LicensingServiceHost => _clientLicensingConfiguration.LicensingServiceHost;

        internal bool DisableInternetAccess
        {
            get
            {
                // A configured value, true or false, wins; the registry is read only when the
                // configuration leaves it null.
                return _clientLicensingConfiguration.DisableInternetAccess ??
                       GetDisableInternetAccessFromRegistry();
            }
        }

        private static string GetStringFromRegistry(string valueKey, string defaultValue = null)
        {
            // A missing value gives the default, which is the configured path when called from the
            // path properties.
            var value = RegistryHelper.GetRegistryValueEx(DesktopCommonRegistryKey, valueKey, defaultValue) ?? defaultValue;

            // Values that are not strings give an empty string; trailing NULs from a raw registry
            // string are trimmed.
            return ((value as string) ?? "").TrimEnd('\0');
        }

        private static bool GetDisableInternetAccessFromRegistry()
        {
            var value = RegistryHelper.GetRegistryValueEx(DesktopCommonRegistryKey, "DisableInternetAccess", 0);

            // Only an integer 1 turns it on; a missing value, a string or any other number means
            // false.
            return (value == null ? 0 : (value as int?).GetValueOrDefault()) == 1;
        }


        /// <summary>
        /// Example: ApplicationId 42 with CurrentUserRunOnly true gives &lt;roaming
        /// AppData&gt;\NormeRex/Licensing/42\settings.xml.
        /// </summary>
        private string GetLocalSettingsPath()
        {
            // text was too long...Law of Demeter
            var appId = _clientLicensingConfiguration.ApplicationId;

            return Path.Combine(
                _clientLicensingConfiguration.CurrentUserRunOnly
                    ? AllUserRunOnlyRoamingPath
                    : CurrentUserRunOnlyRoamingPath, appId.ToString(), "settings.xml");
        }

        public string LicensingServicePath
        {
            get
            {
                var serviceName = GetStringFromRegistry("LicensingServicePath",
                                  _clientLicensingConfiguration.LicensingServicePath);
                return(LicensingServiceHost + serviceName);
            }
        }

        public string LicensingWebsitePath
        {
            get
            {
                var serviceName = GetStringFromRegistry("LicensingWebsitePath",
                                  _clientLicensingConfiguration.LicensingWebsitePath);
                return (LicensingServiceHost + serviceName);
            }
        }
    }
}
