/*
 * Reads an integer limit from the "DataParam" section of the running executable's configuration
 * file. It falls back to 100 when the section or the "TransfectFitCoeff" key is missing, the value
 * does not parse, or the value is below 25.
 */
using System;
using System.Configuration;


namespace BatchSettings
{
    internal static class ConfigurationHelper
    {
        internal static int GetBatchLimit()
        {
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.
    OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsSection appSettings = (AppSettingsSection)config.GetSection("DataParam");
            int TransfectFitCoeff = 100;
            int parsedCoeff;
            if (appSettings != null && appSettings.Settings["TransfectFitCoeff"] != null)
            {
                if (Int32.TryParse(appSettings.Settings["TransfectFitCoeff"].Value,
  System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out parsedCoeff))
                {
                    // Values below the floor are discarded rather than clamped, so "10" yields the
                    // default 100, not 25.
                    if (parsedCoeff >= 25)
                    {
                        return parsedCoeff;
                    }
                }
            }
            return TransfectFitCoeff;
        }
    }
}
