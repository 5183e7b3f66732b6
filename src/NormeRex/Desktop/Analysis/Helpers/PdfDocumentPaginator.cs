using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using NormeRex.PlugIns.Logging;
using Patagames.Pdf.Net;

namespace NormeRex.Desktop.Analysis.Helpers
{
    /// <summary>
    /// The pages of a PDF document for WPF printing (as DocumentPrintHelper uses it): each page is
    /// the PDF page drawn to fill PageSize (XPS device units, 1/96 inch).
    /// </summary>
    public class PdfDocumentPaginator : DocumentPaginator
    {
        private readonly PdfDocument _document;
        private readonly ILog _log;

        public PdfDocumentPaginator(PdfDocument document, ILog log)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public override bool IsPageCountValid => true;

        public override int PageCount => _document.Pages.Count;

        public override Size PageSize { get; set; }

        public override IDocumentPaginatorSource Source => null;

        /// <summary>
        /// A page number outside the document gives DocumentPage.Missing; a page that fails to draw is logged and
        /// rethrown, so the print reports it.
        /// </summary>
        public override DocumentPage GetPage(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= PageCount)
            {
                return DocumentPage.Missing;
            }

            try
            {
                var area = new Rect(PageSize);
                var visual = new DrawingVisual();
                using (var context = visual.RenderOpen())
                {
                    context.DrawImage(_document.Pages[pageNumber].Render((int)PageSize.Width, (int)PageSize.Height), area);
                }

                return new DocumentPage(visual, PageSize, area, area);
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to draw page {pageNumber + 1} of the document for printing.", ex);
                throw;
            }
        }
    }
}
