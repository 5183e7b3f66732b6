// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing.Imaging;

namespace Aspose.Cells.Rendering
{
    /// <summary>Options for printing or rendering a sheet.</summary>
    public class ImageOrPrintOptions
    {
        public ImageFormat ImageFormat { get; set; } = ImageFormat.Png;
    }
}
