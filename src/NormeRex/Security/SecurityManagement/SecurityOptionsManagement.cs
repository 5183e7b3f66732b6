/*
 * Loads and stores security options in the system configuration reached through the gateway.
 * GetOptions builds a new SecurityOptions from configuration keys on each call. SaveOptions reads
 * the whole configuration, updates selected entries and writes it back, so keys it does not touch
 * keep their stored values. The PasswordManagement flag, set only by Initialize, decides whether
 * the password and encryption keys are written. Until Initialize(true) is called, the flag is
 * false and saves skip those keys.
 */
namespace NormeRex.Security.SecurityManagement
{
    using System;
    using NormeRex.Common;
    using NormeRex.Security.Data.Helpers;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;

    public class SecurityOptionsManagement : ISecurityOptionsManagement
    {
        private const string FailedLoginAttemptsCountKey = "FailedLoginAttemptsCount";
        private const string PasswordAgingKey = "PasswordAging";
        private const string PasswordHistoryCountKey = "PasswordHistoryCount";
        private const string PasswordMinLengthKey = "PasswordMinLength";
        private const string EncryptPasswordKey = "EncryptPassword";
        private const string EncryptionKeyValueKey = "EncryptionKey";

        public SecurityOptionsManagement(IConfigurationFilesGateway gateway)
        {
            if (gateway == null)
            {
                throw new ArgumentNullException(nameof(gateway));
            }

            ConfigurationFilesGateway = gateway;
        }

        /// <summary>
        /// Affects only saving; GetOptions reads the password keys whatever its value.
        /// </summary>
        public bool PasswordManagement { get; private set; }

        private IConfigurationFilesGateway ConfigurationFilesGateway { get; }

        public ISecurityOptions GetOptions()
        {
            // The configuration is reread on every call, so the result reflects the current file
            // contents rather than a cached copy.
            configuration systemConfiguration = ConfigurationFilesGateway.ReadSystemConfiguration();

            var options = new SecurityOptions
            {
                FailedLoginAttemptsCount = systemConfiguration.ParseInt(FailedLoginAttemptsCountKey),
                PasswordAging = systemConfiguration.ParseInt(PasswordAgingKey),
                PasswordHistoryCount = systemConfiguration.ParseInt(PasswordHistoryCountKey),
                PasswordMinLength = systemConfiguration.ParseInt(PasswordMinLengthKey),
                EncryptPassword = systemConfiguration.ParseBool(EncryptPasswordKey),
                EncryptionKey = systemConfiguration.GetValueOrDefault(EncryptionKeyValueKey),
                SessionDuration = systemConfiguration.ParseInt("SessionDuration"),
                SynchronizeMultipleProcesses = systemConfiguration.ParseBool("SynchronizeMultipleProcesses"),
                AuthenticationControllerAssemblyName = systemConfiguration.GetValueOrDefault("AuthenticationControllerAssemblyName"),
                RefreshUsersOnAppLaunch = systemConfiguration.ParseBool("RefreshUsersOnAppLaunch"),
                RefreshUsersOnSMLaunch = systemConfiguration.ParseBool("RefreshUsersOnSMLaunch")
            };

            return options;
        }

        public void Initialize(bool passwordManagement)
        {
            PasswordManagement = passwordManagement;
        }

        public void SaveOptions(ISecurityOptions securityOptions)
        {
            if (securityOptions == null)
            {
                throw new ArgumentNullException(nameof(securityOptions));
            }

            // Logs the failure and rethrows with "throw;", keeping the original stack trace. The
            // caller still sees the exception, so a wrapping auditor records nothing.
            try
            {
                SaveOptionsInternal(securityOptions);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to SaveOptions.", ex);
                throw;
            }
        }

        /// <summary>
        /// Follows a read, modify, write order. The write happens once, after every update, so
        /// entries this class does not manage, such as SynchronizeMultipleProcesses and
        /// AuthenticationControllerAssemblyName, are written back as they were read.
        /// </summary>
        private void SaveOptionsInternal(ISecurityOptions securityOptions)
        {
            configuration systemConfiguration = ConfigurationFilesGateway.ReadSystemConfiguration();

            AddCommonSettings(securityOptions, systemConfiguration);

            ConfigurationFilesGateway.WriteSystemConfiguration(systemConfiguration);
        }

        private void AddCommonSettings(ISecurityOptions securityOptions, configuration systemConfiguration)
        {
            // bool.ToString with a format provider still gives "True" or "False" with a capital
            // letter, unlike EncryptPassword below.
            systemConfiguration.CreateOrUpdate("SessionDuration", securityOptions.SessionDuration.ToString(System.Globalization.CultureInfo.InvariantCulture));
            systemConfiguration.CreateOrUpdate("RefreshUsersOnAppLaunch", securityOptions.RefreshUsersOnAppLaunch.ToString(System.Globalization.CultureInfo.InvariantCulture));
            systemConfiguration.CreateOrUpdate("RefreshUsersOnSMLaunch", securityOptions.RefreshUsersOnSMLaunch.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // When password management is off, the six password and encryption keys keep whatever
            // values the file already held.
            if (!PasswordManagement)
            {
                return;
            }
            systemConfiguration.CreateOrUpdate(FailedLoginAttemptsCountKey, securityOptions.FailedLoginAttemptsCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            systemConfiguration.CreateOrUpdate(PasswordAgingKey, securityOptions.PasswordAging.ToString(System.Globalization.CultureInfo.InvariantCulture));
            systemConfiguration.CreateOrUpdate(PasswordHistoryCountKey, securityOptions.PasswordHistoryCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            systemConfiguration.CreateOrUpdate(PasswordMinLengthKey, securityOptions.PasswordMinLength.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Written in lower case ("true" or "false"), so this flag's casing differs from the
            // three flags saved above.
            systemConfiguration.CreateOrUpdate(EncryptPasswordKey, securityOptions.EncryptPassword.ToString().ToLowerInvariant());
            systemConfiguration.CreateOrUpdate(EncryptionKeyValueKey, securityOptions.EncryptionKey);
        }
    }
}
