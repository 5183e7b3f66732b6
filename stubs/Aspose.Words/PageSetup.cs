// Stand-in for the outside library Aspose.Words, handing the work on to OpenXml/PDFsharp.
namespace Aspose.Words
{
    /// <summary>Page size, orientation and margins of a section, in points (Letter by default).</summary>
    public class PageSetup
    {
        private Orientation orientation = Orientation.Portrait;

        internal double PageWidth { get; set; } = 612;

        internal double PageHeight { get; set; } = 792;

        /// <summary>Changing the orientation swaps the page width and height.</summary>
        public Orientation Orientation
        {
            get { return this.orientation; }
            set
            {
                if (value == this.orientation)
                    return;
                this.orientation = value;
                var wide = this.PageWidth > this.PageHeight;
                if (wide != (value == Orientation.Landscape))
                {
                    var width = this.PageWidth;
                    this.PageWidth = this.PageHeight;
                    this.PageHeight = width;
                }
            }
        }

        public double TopMargin { get; set; } = 72;

        public double BottomMargin { get; set; } = 72;

        public double LeftMargin { get; set; } = 72;

        public double RightMargin { get; set; } = 72;

        internal void SetOrientationOnly(Orientation value)
        {
            this.orientation = value;
        }

        internal PageSetup Clone()
        {
            return (PageSetup)this.MemberwiseClone();
        }
    }
}
