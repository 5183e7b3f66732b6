/*
 * Groups compile-time constant defaults for font family, font size, scale and width.
 */
namespace ReportExport
{
    internal class ReportDefaults
    {
        internal const string FontFamilyName = "Arial Black";
        internal const int DefaultFontSize = 50;
        internal const double DefaultScale = .9;
        internal const int DefaultWidth = 340;

        public ReportDefaults() { }
    }
}
