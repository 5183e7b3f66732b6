namespace NormeRex.Security.Data.Models
{
    using NormeRex.Data;
    using NormeRex.Security.Data.Interfaces;

    /// <summary> Column names of an exported audit trail, in the order of its records' CSV fields. </summary>
    public class ExportableAuditTrailHeader : IExportable
    {
        private static readonly string[] Columns = { "Date/Time", "User Name", "User ID", "Type", "Details" };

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
