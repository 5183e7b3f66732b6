/*
 * Fixed messages for the results of a log export; the {0} in the error format takes the error
 * text, shown after a line break.
 */
namespace NormeRex.Security.Common.Export
{
    public static class Constants
    {
        public const string ExportSuccess_Message = "Log was exported successfully";
        public const string Export_NoData_Message = "There is no data to export. The file was not created";
        public const string ExportError_MessageFormat = "Log was not exported due to the following error:\n{0}";
    }
}
