/*
 * Produces the CSS rule for a fixed, rotated, semi-transparent watermark by filling a format
 * template from the watermark settings.
 */
using System.Globalization;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Exceptions;

namespace ReportExport
{
    internal static class WatermarkStyles
    {
        /// <summary>
        /// Doubled braces are literal CSS braces for string.Format. {0} is the text alpha, {1} the
        /// rotation in degrees used by each transform line, {2} the font family, {3} the size in
        /// pixels and {4} the outline stroke alpha.
        /// </summary>
        private const string Template =
".watermark {{\r\n" +
"  position: fixed; /* Position the background text */\r\n" +
"  top: 40%; /* At the bottom. Use top:0 to append it to the top */\r\n" +
"  left: 15% \r\n" +
" background: rgb(0, 0, 0); /* Fallback color */\r\n" +
"  background: rgba(0, 0, 0, 0); /* Black background with 0 opacity */\r\n" +
"  color: rgba(0, 0, 0, {0}); /* Opasity */ \r\n" +
"  width: 100%; /* Full width */\r\n" +
"  margin: 0 auto;\r\n" +
" z-index: 99; \r\n" +
" text-align: center; text-align: center;\r\n" +
" /* FF3.5+ */\r\n" +
"-moz-transform: rotate({1}deg);\r\n" +
"/* Opera 10.5 */\r\n" +
"-o-transform: rotate({1}deg);\r\n" +
"/* Saf3.1+, Chrome */\r\n" +
"-webkit-transform: rotate({1}deg);\r\n" +
"/* Standard */\r\n" +
"transform: rotate({1}deg);\r\n" +
"font-family: \"{2}\";font-size:{3}px;\r\n" +
" -webkit-text-stroke: 1px rgba(0, 0, 0, {4});}}";

        internal static string BuildWatermarkCss(WatermarkSettingsBase c)
        {
            var template = WatermarkStyles.Template;

            object[] templateValues = new object[5];
            // Alpha is the inverse of transparency, e.g. a transparency of 0.7 gives 0.3; with the
            // outline off the stroke alpha is 0.
            templateValues[0] = 1d - c.EffectiveWatermarkTransparency;
            templateValues[1] = 340;
            templateValues[2] = WatermarkSettingsBase.WatermarkFontName;
            templateValues[3] = 50;
            templateValues[4] = c.WatermarkOutline ? 1d - c.EffectiveWatermarkOutlineTransparency : 0d;

            // InvariantCulture keeps the alpha decimals written with a point, as CSS requires.
            return string.Format(CultureInfo.InvariantCulture, template, templateValues);
        }
    }
}
