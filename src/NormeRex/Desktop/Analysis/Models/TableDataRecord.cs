/*
 * Carries one table's values along with the layout color and name they are shown with.
 */
namespace NormeRex.Desktop.Analysis.Models
{
    public class TableDataRecord
    {
        /// <summary>
        /// The row count is passed separately from the data; SampleTableStore passes the array
        /// length, so the two match there.
        /// </summary>
        public TableDataRecord(int numRows, string[] data, string layoutAssociatedColor, string layoutAssociatedName)
        {
            NumRows = numRows;
            Data = data;
            LayoutAssociatedColor = layoutAssociatedColor;
            LayoutAssociatedName = layoutAssociatedName;
        }

        public int NumRows { get; private set; }

        /// <summary>
        /// The property cannot be reassigned from outside, but the array it holds can still be
        /// changed.
        /// </summary>
        public string[] Data { get; private set; }

        public string LayoutAssociatedName { get; private set; }

        public string LayoutAssociatedColor { get; private set; }
    }
}
