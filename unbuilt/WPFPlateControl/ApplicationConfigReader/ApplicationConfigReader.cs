/*
 * Loads display settings for the plate control from the appSettings section of the running
 * program's config file. Each setting gets a default first and is replaced only when its key
 * exists, its text parses with the given format provider, and the value passes a range check.
 * Otherwise the default stays, with no error raised. The results sit in mutable fields that
 * callers read directly after construction.
 */
using System;
using System.Linq;
using System.Configuration;
using WPFPlateControl.PlateControlData;
using System.Windows.Media;

namespace WPFPlateControl.ApplicationConfigReader
{
    internal class ApplicationConfigReader
    {
        internal Int32 ZoomFactor;

        internal Int32 ViewTransformTime;

        internal Int32 ViewTransformTimeZoom;

        internal Int32 FlashRate;

        internal Int32 HoverTextInterval;

        internal Color SelectedColour;

        internal Color HighlightedColour;

        internal Double SelectedPointSize;

        internal Int32 PositionSize;

        internal ApplicationConfigReader(IFormatProvider provider)
        {
            // Opens the config file of the running executable rather than a per-user file.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            AppSettingsSection appSection = (AppSettingsSection)config.GetSection("appSettings");

            ZoomFactor = 10;
            // The Settings indexer gives null for a missing key, which keeps the default.
            if (appSection.Settings["ZoomFactor"] != null)
            {
                int zoomFactor;
                // For example, "15" gives 15, while "0", "-3" or "abc" leave 10.
                if (Int32.TryParse(appSection.Settings["ZoomFactor"].Value, System.Globalization.NumberStyles.Integer, provider, out zoomFactor))
                    if (zoomFactor > 0)
                        ZoomFactor = zoomFactor;
            }

            ViewTransformTime = 1000;
            if (appSection.Settings["ViewTransformTime"] != null)
            {
                int viewTransformTime;
                if (Int32.TryParse(appSection.Settings["ViewTransformTime"].Value, System.Globalization.NumberStyles.Integer, provider, out viewTransformTime))
                    if (viewTransformTime > 0)
                        ViewTransformTime = viewTransformTime;
            }

            ViewTransformTimeZoom = 500;
            if (appSection.Settings["ViewTransformTimeZoom"] != null)
            {
                int viewTransformTimeZoom;
                if (Int32.TryParse(appSection.Settings["ViewTransformTimeZoom"].Value, System.Globalization.NumberStyles.Integer, provider, out viewTransformTimeZoom))
                    if (viewTransformTimeZoom > 0)
                        ViewTransformTimeZoom = viewTransformTimeZoom;
            }

            // Defaults to the system caret blink time in milliseconds, as HoverTextInterval does
            // below, so both follow the user's Windows setting unless overridden.
            FlashRate = System.Windows.Forms.SystemInformation.CaretBlinkTime;
            if (appSection.Settings["FlashRate"] != null)
            {
                int flashRate;
                if (Int32.TryParse(appSection.Settings["FlashRate"].Value, System.Globalization.NumberStyles.Integer, provider, out flashRate))
                    if (flashRate > 0)
                        FlashRate = flashRate;
            }

            HoverTextInterval = System.Windows.Forms.SystemInformation.CaretBlinkTime;
            if (appSection.Settings["HoverTextInterval"] != null)
            {
                int hoverTextInterval;
                if (Int32.TryParse(appSection.Settings["HoverTextInterval"].Value, System.Globalization.NumberStyles.Integer, provider, out hoverTextInterval))
                    if (hoverTextInterval > 0)
                        HoverTextInterval = hoverTextInterval;
            }

            // Both colours default to the same value. An override is taken only when
            // ColourTransformer.CanParse accepts the text, which GetColorFromName then converts.
            SelectedColour = selectionColour;
            if (appSection.Settings["SelectedColour"] != null)
                if (ColourTransformer.CanParse(appSection.Settings["SelectedColour"].Value))
                    SelectedColour = ColourTransformer.GetColorFromName(appSection.Settings["SelectedColour"].Value);

            HighlightedColour = selectionColour;
            if (appSection.Settings["HighlightedColour"] != null)
                if (ColourTransformer.CanParse(appSection.Settings["HighlightedColour"].Value))
                    HighlightedColour = ColourTransformer.GetColorFromName(appSection.Settings["HighlightedColour"].Value);

            SelectedPointSize = 5;
            if (appSection.Settings["SelectedPointSize"] != null)
            {
                double selectedPointSize;
                // NumberStyles.Any with the provider lets the text include the culture's group and
                // decimal separators, signs and exponents, so the same text can give different
                // numbers under different cultures.
                if (Double.TryParse(appSection.Settings["SelectedPointSize"].Value, System.Globalization.NumberStyles.Any, provider, out selectedPointSize))
                    if (selectedPointSize > 0)
                        SelectedPointSize = selectedPointSize;
            }

            PositionSize = 100;
            if (appSection.Settings["PositionSize"] != null)
            {
                int positionSize;
                if (Int32.TryParse(appSection.Settings["PositionSize"].Value, System.Globalization.NumberStyles.Integer, provider, out positionSize))
                    if (positionSize >= 25)
                        PositionSize = positionSize;
            }
        }
        /// <summary>
        /// Rebuilt on each read from the Windows Forms menu selection colour. FromRgb drops its
        /// alpha, so the result is always opaque.
        /// </summary>
        private static Color selectionColour
        {
            get
            {
                byte cR = System.Windows.Forms.ProfessionalColors.MenuItemSelected.R;
                byte cG = System.Windows.Forms.ProfessionalColors.MenuItemSelected.G;
                byte cB = System.Windows.Forms.ProfessionalColors.MenuItemSelected.B;
                return Color.FromRgb(cR, cG, cB);
            }
        }
    }
}
