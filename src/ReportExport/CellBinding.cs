using Aspose.Slides;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// A report table cell with shape icon settings and the slide table cell it was written to; the icons are drawn
    /// once the slide table has its final cell positions.
    /// </summary>
    internal class CellBinding
    {
        internal TableCell ShapeCol { get; set; }

        internal ICell Cell { get; set; }

        /// <summary>True for the icon of the cell's attribute, false for the icon of its value.</summary>
        internal bool IsAttribute { get; set; }
    }
}
