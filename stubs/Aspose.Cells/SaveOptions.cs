// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System.Drawing.Imaging;
using Aspose.Cells.Rendering;

namespace Aspose.Cells
{
    /// <summary>Options of a save; the format to write.</summary>
    public abstract class SaveOptions
    {
        protected SaveOptions(SaveFormat saveFormat)
        {
            this.SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; }
    }

    /// <summary>Options of an HTML save.</summary>
    public class HtmlSaveOptions : SaveOptions
    {
        public HtmlSaveOptions()
            : base(SaveFormat.Html)
        {
        }

        /// <summary>Whether hidden columns are left out of the page or kept hidden.</summary>
        public HtmlHiddenColDisplayType HiddenColDisplayType { get; set; }

        /// <summary>Format of the pictures put into the page.</summary>
        public ImageOrPrintOptions ImageOptions { get; } = new ImageOrPrintOptions();

        public ImageFormat ExportChartImageFormat { get; set; } = ImageFormat.Png;
    }

    /// <summary>Options of a PDF save.</summary>
    public class PdfSaveOptions : SaveOptions
    {
        public PdfSaveOptions(SaveFormat saveFormat)
            : base(saveFormat)
        {
        }

        /// <summary>Whether all columns of a sheet go on one page width.</summary>
        public bool AllColumnsInOnePagePerSheet { get; set; }
    }
}
