/*
 * Defines the two export formats and the messages for export outcomes, with warning 1591 for
 * missing XML docs turned off across the file.
 */
#pragma warning disable 1591
namespace NormeRex.Security.Common.Export
{
    public enum ExportFormatType {Xml, Csv }

    public static class ExportConstants
    {
        public const string ExportSuccess_Message = "Log was exported successfully.";
        public const string Export_NoData_Message = "There is no data to export. The file was not created.";
        /// <summary>
        /// {0} takes the error text, placed after a line break.
        /// </summary>
        public const string ExportError_MessageFormat = "Log was not exported due to the following error:\n{0}";
    }
}
#pragma warning restore 1591
