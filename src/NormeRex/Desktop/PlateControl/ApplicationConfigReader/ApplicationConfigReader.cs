/*
 * Reads display settings for the plate control from the executable's appSettings section and
 * exposes them as fields. Every field first gets a default. Each matching key then replaces the
 * default only if it is present, parses with the given format provider, and lies inside its
 * allowed range, so a bad or missing entry silently keeps the default. Times such as the zoom
 * duration and flash rate are in milliseconds, and both the selection and highlight colours
 * default to the system menu selection colour.
 */
using System;
using System.Configuration;
using System.Globalization;
using NormeRex.Desktop.PlateControl.PlateControlData;
using System.Windows.Forms;
using Color = System.Windows.Media.Color;

namespace NormeRex.Desktop.PlateControl.ApplicationConfigReader
{
    class ApplicationConfigReader
    {
        internal int ZoomFactor;
        internal int ViewTransformTime;
        internal int ViewTransformTimeZoom;
        internal int FlashRate;
        internal int HoverTextInterval;
        internal Color SelectedColour;
        internal Color HighlightedColour;
        internal double SelectedPointSize;
        internal int PositionSize;

        internal ApplicationConfigReader(IFormatProvider provider)
        {
            // The configuration is opened without a user level, so only the application's own
            // config file is read, and it is reopened for every instance.
            AppSettingsSection appSettings = (AppSettingsSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("appSettings");

            //setting allowed minimum for specific settings
            ZoomFactor = 10;
            ViewTransformTime = 500;
            ViewTransformTimeZoom = 500;
            // Caret blink time is in milliseconds, so flashing and hover timing follow the user's
            // system setting unless the config file overrides them.
            FlashRate = SystemInformation.CaretBlinkTime;
            HoverTextInterval = SystemInformation.CaretBlinkTime;
            SelectedColour = selectionColour;
            HighlightedColour = selectionColour;
            SelectedPointSize = 5;
            PositionSize = 100;

            

            //parameter ZoomFactor
            int iZoom;
            if (appSettings.Settings["ZoomFactor"] != null)
            {
                // For example ZoomFactor set to 0 or -5 parses but fails the positive check,
                // leaving the default of 10.
                if (int.TryParse(appSettings.Settings["ZoomFactor"].Value, NumberStyles.Integer, provider, out iZoom))
                {
                    if (iZoom > 0)
                        ZoomFactor = iZoom;
                }
            }

            //parameter ViewTransformTime
            int iTransform;
            if (appSettings.Settings["ViewTransformTime"] != null)
            {
                if (int.TryParse(appSettings.Settings["ViewTransformTime"].Value, NumberStyles.Integer, provider, out iTransform))
                {
                    if (iTransform > 0)
                        ViewTransformTime = iTransform;
                }
            }

            //parameter SetViewTransformTimeZoom
            int iTransformZoom;
            if (appSettings.Settings["ViewTransformTimeZoom"] != null)
            {
                if (int.TryParse(appSettings.Settings["ViewTransformTimeZoom"].Value, NumberStyles.Integer, provider, out iTransformZoom))
                {
                    if (iTransformZoom > 0)
                        ViewTransformTimeZoom = iTransformZoom;
                }
            }

            //parameter FlashRate
            int iRate;
            if (appSettings.Settings["FlashRate"] != null)
            {
                if (int.TryParse(appSettings.Settings["FlashRate"].Value, NumberStyles.Integer, provider, out iRate))
                {
                    if (iRate > 0)
                        FlashRate = iRate;
                }
            }

            //parameter HoverTextInterval
            int iInterval;
            if (appSettings.Settings["HoverTextInterval"] != null)
            {
                if (int.TryParse(appSettings.Settings["HoverTextInterval"].Value, NumberStyles.Integer, provider, out iInterval))
                {
                    if (iInterval > 0)
                        HoverTextInterval = iInterval;
                }
            }

            //parameter SelectedColour
            if (appSettings.Settings["SelectedColour"] != null)
            {
                // Colour names are checked before conversion, so an unknown name keeps the system
                // default instead of being passed to GetColorFromName.
                if (ColourTransformer.CanParse(appSettings.Settings["SelectedColour"].Value))
                {
                    SelectedColour = ColourTransformer.GetColorFromName(appSettings.Settings["SelectedColour"].Value);
                }
            }

            //parameter HighlightedColour
            if (appSettings.Settings["HighlightedColour"] != null)
            {
                if (ColourTransformer.CanParse(appSettings.Settings["HighlightedColour"].Value))
                {
                    HighlightedColour = ColourTransformer.GetColorFromName(appSettings.Settings["HighlightedColour"].Value);
                }
            }

            //parameter SelectedPointSize
            double dPtSize;
            if (appSettings.Settings["SelectedPointSize"] != null)
            {
                // NumberStyles.Any allows forms such as group separators and exponents, unlike the
                // integer settings, and the decimal and group separators come from the provider,
                // so the same text can read differently under different cultures.
                if (Double.TryParse(appSettings.Settings["SelectedPointSize"].Value, NumberStyles.Any, provider, out dPtSize))
                {
                    if (dPtSize > 0.0)
                    {
                        SelectedPointSize = dPtSize;
                    }
                }
            }

            //parameter PositionSize
            int iSize;
            if (appSettings.Settings["PositionSize"] != null)
            {
                if (int.TryParse(appSettings.Settings["PositionSize"].Value, NumberStyles.Integer, provider, out iSize))
                {
                    // Position size has a floor of 25 rather than 1; for example a value of 20 is
                    // ignored and the default of 100 stays.
                    if (iSize >= 25)
                        PositionSize = iSize;
                }
            }
        }

        // Can also be called the ArrowButtonBackgroundMouseOver colour: see SystemColors.MenuHighlight
        private static Color selectionColour
        {
            get
            {
                // Only the red, green and blue channels are copied, and Color.FromRgb makes the
                // result fully opaque whatever the source alpha.
                var iA1 = ProfessionalColors.MenuItemSelected.R;
                var iA2 = ProfessionalColors.MenuItemSelected.G;
                var iA3 = ProfessionalColors.MenuItemSelected.B;

                return Color.FromRgb(iA1, iA2, iA3);
            }
        }
    }
}
