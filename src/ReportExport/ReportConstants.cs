/*
 * Fixed layout defaults for report export: offsets, spacing, row and column sizes, string-typed
 * font sizes and page bounds, and a default color.
 */
using System.Drawing;

namespace ReportExport
{
    internal class ReportConstants
    {
        internal const int DefaultOffset = 0;
        internal const int DefaultSpacing = 2;
        internal const string SmallFontSize = "10";
        internal const string LargeFontSize = "18";
        internal const string MaxPageWidthPoints = "630pt";
        internal const string MaxPageHeightPoints = "345pt";
        internal const int DefaultStep = 1;
        internal const double DefaultScale = 1;
        internal const double DefaultRowHeight = 8.4;
        internal const double DefaultColumnWidth = 15;

        public ReportConstants() { }

        /// <summary>
        /// Static, not const, because a Color can't be a compile-time constant.
        /// </summary>
        internal static Color DefaultColor = Color.Black;
    }
}
