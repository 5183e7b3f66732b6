/*
 * Fills in and clears settings in a security configuration so that related values agree.
 * ApplyDefaults runs three steps in a fixed order, and the order matters: delegated authentication
 * turns autologin off first, so the next step then clears the autologin group and Windows account
 * options too.
 */
using NormeRex.Desktop.Security;
using NormeRex.Security.Data.Models;

namespace App.FolderSecurity
{
    internal class SecurityConfigurationDefaults
    {
        private SecurityConfiguration configuration;

        public SecurityConfigurationDefaults()
        {
        }

        private SecurityConfiguration Configuration
        {
            get => configuration;
            set => configuration = value;
        }

        public void ApplyDefaults(SecurityConfiguration configuration)
        {
            Configuration = configuration ?? throw new System.ArgumentNullException(nameof(configuration));

            FinishMandatoryServicesConfiguration();
            FinishActivityReporterConfiguration();
            FinishLoginLoggingConfiguration();
        }

        private void FinishMandatoryServicesConfiguration()
        {
            // For other authentication methods the routine account, group and autologin settings
            // stay as they are.
            if (Configuration.Authentication.Method == AuthenticationMethod.DelegatedAuthentication)
                ResetMandatoryService();
        }

        private void ResetMandatoryService()
        {
            Configuration.Authentication.RoutineAccount = string.Empty;
            Configuration.Authentication.Group = string.Empty;
            Configuration.Autologin.Enabled = false;
        }

        private void FinishActivityReporterConfiguration()
        {
            var autologin = Configuration.Autologin;
            // Enabled is nullable; null is made false, so an unset value is cleared just like an
            // explicit false.
            autologin.Enabled ??= false;
            // Only a disabled autologin has its group and account options reset; a true value
            // leaves them untouched.
            if (Configuration.Autologin.Enabled != false)
                return;

            Configuration.Autologin.AuthorizationGroup = string.Empty;
            Configuration.Autologin.AnyWindowsAccount = false;
        }

        private void FinishLoginLoggingConfiguration()
        {
            // Only a method still holding the enum's zero value is replaced; any other method
            // keeps its custom master file names.
            if (Configuration.Logs.Method != default(LoggingMethod))
                return;

            Configuration.Logs.Method = LoggingMethod.Xml;
            Configuration.Logs.CustomAuditTrailMasterFileName = string.Empty;
            Configuration.Logs.CustomLoginLogMasterFileName = string.Empty;
        }
    }
}
