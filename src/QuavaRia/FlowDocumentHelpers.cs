using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace QuavaRia
{
    public static class FlowDocumentHelpers
    {
        /// <summary>
        /// A4 at 96 pixels an inch.
        /// </summary>
        const double A4Width = 793.7;
        const double A4Height = 1122.5;

        /// <summary>
        /// Saves a flow document as an XPS file of A4 pages laid out in the number of columns given; an existing file is
        /// replaced when asked, otherwise the document is added to it.
        /// </summary>
        public static void SaveFlowDocAsA4Xps(string filePathXps, FlowDocument flowDocument, uint numColumns, bool replaceExisting)
        {
            if (replaceExisting)
                FileHelpers.ZapFile(filePathXps);

            flowDocument.PageWidth = A4Width;
            flowDocument.PageHeight = A4Height;
            double contentWidth = A4Width - flowDocument.PagePadding.Left - flowDocument.PagePadding.Right;
            flowDocument.ColumnWidth = contentWidth / System.Math.Max(1u, numColumns);

            using (var xpsDocument = new XpsDocument(filePathXps, FileAccess.ReadWrite, CompressionOption.Maximum))
            {
                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                writer.Write(((IDocumentPaginatorSource)flowDocument).DocumentPaginator);
            }
        }
    }
}
