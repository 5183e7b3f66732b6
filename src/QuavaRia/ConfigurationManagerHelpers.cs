/*
 * Reads appSettings values from the application configuration, with the bool and int readers
 * building on the string reader.
 */
using System.Diagnostics; // for Debug.Assert

namespace QuavaRia
{
    public static class ConfigurationManagerHelpers
    {
        public static string GetAppSettingAsString(string appSetting)
        {
            Debug.Assert(!string.IsNullOrEmpty(appSetting));
            return System.Configuration.ConfigurationManager.AppSettings[appSetting];
        }

        public static bool GetAppSettingAsBool(string appSetting)
        {
            Debug.Assert(!string.IsNullOrEmpty(appSetting));

            string appSettingString = GetAppSettingAsString(appSetting);
            // A missing key (null) or an empty value gives false; any other text must be "true" or
            // "false" in any case, or bool.Parse throws FormatException.
            if (string.IsNullOrEmpty(appSettingString))
                return false;
            else
                return bool.Parse(appSettingString);
        }

        public static int GetAppSettingAsInt(string appSetting)
        {
            Debug.Assert(!string.IsNullOrEmpty(appSetting));

            string appSettingString = GetAppSettingAsString(appSetting);
            // A missing or empty value gives 0, and non-numeric text throws.
            if (string.IsNullOrEmpty(appSettingString))
                return 0;
            else
                return int.Parse(appSettingString);
        }
    }
}
