/*
 * Stores the font and watermark values that LoadFrom copies from a Report, and derives effective
 * values from them with fallbacks. The effective font name prefers FontNameOverride, then the
 * report's font, then Tahoma. A size of zero falls back to 10. Transparencies fall back to 0.90
 * unless they are flagged as specified and pass a range check. The watermark colours are built
 * from those effective transparencies. The watermark font name is static, so the most recent
 * LoadFrom call on any instance decides it for all instances.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal abstract class WatermarkSettingsBase
    {
        private const string DefaultFontName = "Tahoma";
        private const double DefaultFontSize = 10;

        /// <summary>
        /// Static field shared by every instance and every export. Each LoadFrom call replaces it
        /// for all of them.
        /// </summary>
        private static string watermarkFontName;

        private string watermarkText;
        private double watermarkTransparency;
        private bool watermarkTransparencySpecified;
        private bool watermarkOutline;
        private double watermarkOutlineTransparency;
        private bool watermarkOutlineTransparencySpecified;
        private string fontName;
        /// <summary>
        /// LoadFrom never writes this field, so an override set by a caller survives a reload and
        /// takes precedence over the report's font.
        /// </summary>
        private string fontNameOverride;
        private double fontSize;

        #region Properties

        internal string WatermarkText
        {
            get { return watermarkText; }
            private set { watermarkText = value; }
        }

        internal static string WatermarkFontName
        {
            get
            {
                // A null or empty value reads as "Arial Black".
                if (string.IsNullOrEmpty(watermarkFontName)) return "Arial Black";
                return watermarkFontName;
            }
            private set { watermarkFontName = value; }
        }

        internal double WatermarkTransparency
        {
            get { return watermarkTransparency; }
            private set { watermarkTransparency = value; }
        }

        internal bool WatermarkTransparencySpecified
        {
            get { return watermarkTransparencySpecified; }
            private set { watermarkTransparencySpecified = value; }
        }

        internal bool WatermarkOutline
        {
            get { return watermarkOutline; }
            private set { watermarkOutline = value; }
        }

        internal double WatermarkOutlineTransparency
        {
            get { return watermarkOutlineTransparency; }
            private set { watermarkOutlineTransparency = value; }
        }

        internal bool WatermarkOutlineTransparencySpecified
        {
            get { return watermarkOutlineTransparencySpecified; }
            private set { watermarkOutlineTransparencySpecified = value; }
        }

        private string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }

        public string FontNameOverride
        {
            get { return fontNameOverride; }
            set { fontNameOverride = value; }
        }

        private double FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }


        /// <summary>
        /// Example: with override "" and a report font of null, the value is "Tahoma". With
        /// override "Verdana", the report font is ignored.
        /// </summary>
        public string EffectiveFontName
        {
            get
            {
                if (string.IsNullOrEmpty(FontNameOverride))
                {
                    if (string.IsNullOrEmpty(FontName)) return DefaultFontName;
                    return FontName;
                }
                return FontNameOverride;
            }
        }

        /// <summary>
        /// Zero means no size was given, because LoadFrom stores 0 when the report's size is
        /// unspecified. A report size explicitly set to 0 also yields 10.
        /// </summary>
        public double EffectiveFontSize
        {
            get {
                if (FontSize != 0) return FontSize;
                return DefaultFontSize;
            }
        }


        internal double EffectiveWatermarkTransparency
        {
            get
            {
                // The stored value is used only when it is flagged as specified and lies in [0,
                // 1]. For example, a specified 1.5 gives 0.90.
                if (WatermarkTransparencySpecified && WatermarkTransparency >= 0 && WatermarkTransparency <= 1.0)
                {
                    return WatermarkTransparency;
                }
                else
                {
                    return 0.90;
                }
            }
        }

        internal double EffectiveWatermarkOutlineTransparency
        {
            get
            {
                // The value falls back to 0.90 when it is not flagged as specified or fails the
                // checks below.
                if (WatermarkOutlineTransparencySpecified == true &&
                    WatermarkTransparency >= 0 && WatermarkOutlineTransparency <= 1.0)
                {
                    return WatermarkOutlineTransparency;
                }
                else
                {
                    return 0.90;
                }
            }
        }

        internal System.Drawing.Color WatermarkColor
        {
            get
            {
                // Alpha is 255 × (1 − transparency), truncated. The default 0.90 gives 25.5, which
                // becomes 25. A transparency of 0 gives 255 (opaque), and 1 gives 0.
                return System.Drawing.Color.FromArgb(
                    (int)(255 * (1.0 - EffectiveWatermarkTransparency)),
                    System.Drawing.Color.Black
                    );
            }
        }
        internal System.Drawing.Color WatermarkOutlineColor
        {
            get { return ReportHelpers.HsvToColor(0, 0, EffectiveWatermarkOutlineTransparency); }
        }

        #endregion

        #region Setup Methods

        /// <summary>
        /// The report must not be null, because it is dereferenced at once. FontNameOverride is
        /// left untouched.
        /// </summary>
        public void LoadFrom(Report report)
        {
            FontName = report.FontName;
            // An unspecified size is stored as 0, which EffectiveFontSize treats as "use 10".
            FontSize = report.FontSizeSpecified ? report.FontSize : 0.0;
            WatermarkText = report.WatermarkText;
            WatermarkOutline = report.WatermarkOutline;
            WatermarkOutlineTransparency = report.WatermarkOutlineTransparency;
            WatermarkOutlineTransparencySpecified = report.WatermarkOutlineTransparencySpecified;
            WatermarkTransparencySpecified = report.WatermarkTransparencySpecified;
            WatermarkTransparency = report.WatermarkTransparency;
            // Writes the static field, changing WatermarkFontName for every instance, not only
            // this one.
            WatermarkFontName = report.WatermarkFontName;
        }

        #endregion
    }
}
