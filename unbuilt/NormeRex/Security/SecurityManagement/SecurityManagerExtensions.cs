/*
 * Opens a configuration file by explicit path and uses its appSettings to find the authorisation
 * group and definition files, then has the security manager reload users and authorisations from
 * them. GenerateConfiguration builds the file path and opens the file inside the serializer's
 * ImpersonateFileFunc call. GetCompletePath resolves relative setting paths against a folder. Two
 * extension methods read appSettings entries, either strictly or with a fallback.
 */
using System;
using System.Configuration;
using System.IO;

using NormeRex.Security.Common;

namespace NormeRex.Security.SecurityManagement
{
    public static class SecurityManagerExtensions
    {
        public static void ReloadUsersAndAuthorisations(this SecurityManager securityManager, ProtectedFileSerializer serializer,
            string configFileName, string configFileFolder)
        {
            var config = GenerateConfiguration(serializer, configFileName, configFileFolder);
            var settings = config.AppSettings;
            // Each GetSettingValue call throws if its key is absent, so the file must define all
            // three keys before either reload runs.
            var authUsersFile = settings.GetSettingValue("AuthenticationConfig");
            var authGroupsFile = settings.GetSettingValue("AuthorisationGroupsConfig");
            var authDefinitionsFile = settings.GetSettingValue("AuthorisationDefinitionsConfig");
            // The ConfigFileFolder setting is read only when no folder was passed; an empty string
            // is not null, so it is kept, and GetCompletePath then leaves the paths unchanged.
            var folder = configFileFolder ?? settings.GetSettingValue("ConfigFileFolder");
            securityManager.ReloadUsers();
            securityManager.ReloadAuthorisations(GetCompletePath(authGroupsFile, folder),
                GetCompletePath(authDefinitionsFile, folder));
        }

        public static Configuration GenerateConfiguration(ProtectedFileSerializer serializer, 
            string configFileName, string configFileFolder)
        {
            string configFilePath;
            // With no folder, the name is resolved against the current working directory;
            // otherwise, for example, folder C:\cfg and name sec.config give C:\cfg\sec.config.
            if (string.IsNullOrEmpty(configFileFolder))
            {
                configFilePath = Path.GetFullPath(configFileName);
            }
            else
            {
                configFilePath = Path.Combine(configFileFolder, configFileName);
            }
            // The built path reaches the lambda as c, and the Configuration it opens is what this
            // method returns.
            return serializer.ImpersonateFileFunc(c =>
                ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap {ExeConfigFilename = c},
                    ConfigurationUserLevel.None),
                configFilePath);
        }

        /// <summary>
        /// Null, empty or rooted paths come back unchanged, as do relative ones when the folder is
        /// null or empty; for example, groups.xml with folder D:\conf gives D:\conf\groups.xml.
        /// </summary>
        public static string GetCompletePath(string originalPath, string configFolder)
        {
            var ret = originalPath;
            if (!string.IsNullOrEmpty(originalPath) && !Path.IsPathRooted(originalPath))
            {
                if (!string.IsNullOrEmpty(configFolder))
                {
                    ret = Path.Combine(configFolder, originalPath);
                }
            }
            return ret;
        }

        /// <summary>
        /// A missing key throws NullReferenceException naming it; a key that is present with an
        /// empty value returns that empty value.
        /// </summary>
        public static string GetSettingValue(this AppSettingsSection appSettings, string name)
        {
            var element = appSettings.Settings[name];
            if (element == null)
            {
                throw new NullReferenceException(string.Format("No value specified for {0}", name));
            }
            return element.Value;
        }

        /// <summary>
        /// The default is used only when the key is absent, not when its value is empty.
        /// </summary>
        public static string GetSettingValueOrDefault(this AppSettingsSection appSettings, string name, string defaultValue)
        {
            var element = appSettings.Settings[name];
            return element == null ? defaultValue : element.Value;
        }
    }
}
