namespace NormeRex.Security.Data.Models
{
    using NormeRex.Data;
    using NormeRex.Security.Data.Interfaces;

    /// <summary> Column names of an exported login log, in the order of its records' CSV fields. </summary>
    public class ExportableLoginOperationHeader : IExportable
    {
        private static readonly string[] Columns = { "Date/Time", "User Name", "User ID", "Type", "Success", "Description" };

        /// <summary> The XML export has no header row. </summary>
        public string ToXML()
        {
            return string.Empty;
        }

        public string ToCSV()
        {
            return CsvFormatter.ConvertToCsv(Columns, null);
        }
    }
}
