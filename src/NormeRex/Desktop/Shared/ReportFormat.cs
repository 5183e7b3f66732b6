namespace NormeRex.Desktop.Shared
{

    /// <summary>
    /// Kinds of report format supported for export.
    /// </summary>
    public enum ReportFormat
    {

        /// <summary>
        /// Unknown report format type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The Portable Document Format (PDF).
        /// </summary>
        Pdf = 1,

        /// <summary>
        /// The Microsoft Excel Worksheet (XLSX).
        /// </summary>
        Xlsx = 2,

        /// <summary>
        /// The Microsoft Word Document (DOCX).
        /// </summary>
        Docx = 3,

        /// <summary>
        /// The Extensible Markup Language (XML) File Format.
        /// </summary>
        Xml = 4,

        /// <summary>
        /// The Extensible Stylesheet Language Transformations (XSLT).
        /// </summary>
        Xslt = 5,
    }
}
