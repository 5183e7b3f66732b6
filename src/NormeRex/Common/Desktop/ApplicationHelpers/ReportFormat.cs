/*
 * Lists report output formats; Unknown is first, so it is the default value.
 */
namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    public enum ReportFormat
    {
        Unknown,
        Pdf,
        Xlsx,
        Docx,
        Xml,
        Xslt
    }
}
