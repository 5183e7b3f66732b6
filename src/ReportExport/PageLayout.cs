/*
 * Holds pagination results that are set once through the constructor and read back through
 * getter-only properties, with Empty supplying a default instance.
 */
namespace ReportExport
{
    /// <summary>
    /// Immutable snapshot of pagination and layout results.
    /// </summary>
    internal class PageLayout
    {
        private readonly int firstPageMaxColumn;
        private readonly int originalMaxColumn;
        private readonly int originalFirstHiddenColumn;
        private readonly double firstPageUsedWidth;
        private readonly double firstPageWidth;
        private readonly bool hasHorizontalBreaks;

        /// <summary>
        /// The two doubles come first, total width and then used width, so swapping them at a call
        /// site still compiles but stores the values reversed.
        /// </summary>
        public PageLayout(
            double firstPageWidth,
            double firstPageUsedWidth,
            int firstPageMaxColumn,
            int originalMaxColumn,
            int originalFirstHiddenColumn,
            bool hasHorizontalBreaks)
        {
            this.firstPageWidth = firstPageWidth;
            this.firstPageMaxColumn = firstPageMaxColumn;
            this.originalMaxColumn = originalMaxColumn;
            this.originalFirstHiddenColumn = originalFirstHiddenColumn;
            this.hasHorizontalBreaks = hasHorizontalBreaks;
            this.firstPageUsedWidth = firstPageUsedWidth;
        }

        /// <summary>
        /// Builds a new instance on every access, with first page width 616.0, used width 0.0,
        /// every column value 0 and no horizontal breaks.
        /// </summary>
        public static PageLayout Empty
        {
            get
            {
                return new PageLayout(
                    616.0,
                    0.0,
                    0,
                    0,
                    0,
                    false);
            }
        }

        /// <summary>
        /// Each property returns its readonly field, so no value changes after construction.
        /// </summary>
        public int FirstPageMaxColumn { get { return firstPageMaxColumn; } }
        public int OriginalMaxColumn { get { return originalMaxColumn; } }
        public int OriginalFirstHiddenColumn { get { return originalFirstHiddenColumn; } }
        public double FirstPageUsedWidth { get { return firstPageUsedWidth; } }
        public double FirstPageWidth { get { return firstPageWidth; } }
        public bool HasHorizontalBreaks { get { return hasHorizontalBreaks; } }
    }
}
