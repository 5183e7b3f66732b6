/*
 * Reads appSettings values from the executable's own configuration file, which is opened once when
 * the class is first used; a key that is absent yields null instead of an exception.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public static class WizardConfigurationManager
    {
        /// <summary>
        /// Opened in a static initializer, so a failure here surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        private static readonly System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string GetValue(string key)
        {
            return configuration.AppSettings.GetValue(key);
        }

        private static string GetValue(this AppSettingsSection settings, string key)
        {
            var element = settings.Settings[key];
            // The settings indexer returns null for a missing key, so this returns null rather
            // than throwing.
            return element == null ? null : element.Value;
        }
    }
}
