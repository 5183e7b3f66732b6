/*
 * Pairs a display description with a loaded PDF document, and formats descriptions from a name and
 * a version, so ("Assay", 3) gives "Assay - Version 3".
 */
using Patagames.Pdf.Net;

namespace NormeRex.Desktop.Analysis.Helpers
{
    public class PrintableDocument
    {
        private readonly string _description;
        private readonly PdfDocument _document;

        public PrintableDocument(string description, PdfDocument document)
        {
            _description = description;
            _document = document;
        }

        public string Description => _description;
        public PdfDocument Document => _document;

        public static string FormatDescription(string name, int version) =>
            $"{name} - Version {version}";
    }
}
