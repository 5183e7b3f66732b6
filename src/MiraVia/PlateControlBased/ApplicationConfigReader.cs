/*
 * Reads PositionSize from the executable's appSettings and returns it if it parses as an
 * invariant-culture integer above 24; a missing, unparsable or smaller value yields 100.
 */
using System;
using System.Configuration;

namespace MiraVia.PlateControlBased
{
    internal static class ApplicationConfigReader
    {
        internal static int GetPositionSize()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsSection appSettings = (AppSettingsSection)config.GetSection("appSettings");

            const int DEFAULT_POSITION_SIZE = 100;

            if (appSettings.Settings["PositionSize"] != null)
            {
                int defPosSize;
                if (Int32.TryParse(appSettings.Settings["PositionSize"].Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out defPosSize))
                    if(defPosSize>24)
                        return defPosSize;                
            }
            return DEFAULT_POSITION_SIZE;
        }
    }
}
