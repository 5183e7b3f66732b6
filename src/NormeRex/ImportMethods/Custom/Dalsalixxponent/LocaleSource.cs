/*
 * Builds the culture Parser uses for numbers from the DecimalSeparator setting: an empty value
 * yields no culture at all, "System" takes the current culture's separator, and any other text is
 * used as the separator itself.
 */
using NormeRex.PlugIns.Configuration;
using System.Globalization;
using System.Text;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    internal static class LocaleSource
    {
        private const string DecimalSeparatorKey = "DecimalSeparator";

        public static CultureInfo Create(IPrimitiveLocation settings)
        {
            LocaleSettings localeSettings = ReadLocaleSettings(settings);
            return localeSettings != null ? BuildCulture(localeSettings) : null;
        }

        private static LocaleSettings ReadLocaleSettings(IPrimitiveLocation settings)
        {
            NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

            string decimalSeparator = ReadValueOrDefault(settings, DecimalSeparatorKey, numberFormatInfo.NumberDecimalSeparator);
            // Null here means the setting was empty; Create then returns null, so Parser parses
            // with the current culture.
            if (decimalSeparator == null) { return null; }

            return new LocaleSettings { DecimalSeparator = decimalSeparator };
        }

        private static string ReadValueOrDefault(IPrimitiveLocation settings, string key, string systemValue)
        {
			string value = settings.GetString(key, "");
			switch (value)
			{
				case "":        return null;
				case "System":  return systemValue;
				default:        return value;
			}
		}

		private static CultureInfo BuildCulture(LocaleSettings settings)
        {
            // Only the decimal separator is set; the other number-format properties keep the
            // defaults of a new NumberFormatInfo.
            return new CultureInfo(CultureInfo.CurrentCulture.Name)
            {
                NumberFormat = new NumberFormatInfo
                {
                    NumberDecimalSeparator = settings.DecimalSeparator
                }
            };
        }
    }
}
