// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
namespace Aspose.Cells
{
    /// <summary>How a row is fitted to its text.</summary>
    public class AutoFitterOptions
    {
        /// <summary>Whether merged cells count when the height is measured.</summary>
        public bool AutoFitMergedCells { get; set; }

        public AutoFitMergedCellsType AutoFitMergedCellsType { get; set; }

        public AutoFitWrappedTextType AutoFitWrappedTextType { get; set; }
    }
}
