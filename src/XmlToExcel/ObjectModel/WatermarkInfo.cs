/*
 * Describes a watermark's text and transparency; the constructor sets the inherited row spacing to
 * 3 before and 5 after.
 */
namespace XmlToExcel.ObjectModel
{
    public class WatermarkInfo : ElementInfo
    {
        public WatermarkInfo(string id) : base(id)
        {
            RowSpacingBefore = 3;
            RowSpacingAfter = 5;
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Stored as given, with no range check; defaults to 0.
        /// </summary>
        private double _transparency;
        public double Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }
    }
}
