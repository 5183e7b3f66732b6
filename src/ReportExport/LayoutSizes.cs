/*
 * Integer constants that give four gap sizes in ascending order, 4, 12, 16 and 24, and const
 * inlines them at compile time.
 */
namespace ReportExport
{
    internal static class LayoutSizes
    {
        public const int SmallGap = 12;
        public const int MediumGap = 16;
        public const int TinyGap = 4;
        public const int LargeGap = 24;
    }
}
