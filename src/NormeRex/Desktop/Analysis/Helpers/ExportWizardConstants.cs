/*
 * Display labels for the export format choices, one string constant per format, with the Office
 * entries stating the application version range each one supports.
 */
namespace NormeRex.Desktop.Analysis.Helpers
{
    public static class ExportWizardConstants
    {
        public const string ExportDataPDFDescription = "PDF";
        public const string ExportDataXLSDescription = "Excel XLS (for Excel 97-2003)";
        public const string ExportDataXLSXDescription = "Excel XLSX (for Excel 2007 and later)";
        public const string ExportDataDOCDescription = "Word DOC (for Word 97-2003)";
        public const string ExportDataDOCXDescription = "Word DOCX (for Word 2007 and later)";
        /// <summary>
        /// This single label covers text, XML, CSV and LIMS-compatible outputs.
        /// </summary>
        public const string ExportDataCustomDescription = "Custom (including text/XML/CSV/LIMS compatible, etc.)";
        /// <summary>
        /// Plain XML and XSLT-transformed XML are separate choices.
        /// </summary>
        public const string ExportDataXMLDescription = "XML";
        public const string ExportDataPluginDescription = "Export Plug-In";
        public const string ExportDataXSLTDescription = "XML Transform (via XSLT 1.0)";
    }
}
