/*
 * Flattens a login log entry into a row of plain strings for export, reusing the entry's
 * precomputed formatted timestamp rather than its DateTime value.
 */
using System.ComponentModel;

namespace LoginLog
{
    internal class LoginLogExportRow
    {
        /// <summary>
        /// DescriptionAttribute attaches the label Date/Time to this property.
        /// </summary>
        [Description("Date/Time")]
        public string TimeStamp { get; set; }
        public string Type { get; set; }
        public string UserName { get; set; }
        public string Success { get; set; }
        public string Description { get; set; }
    }

    internal static class LoginLogEntryExtensions
    {
        public static LoginLogExportRow ToExportRow(this LoginLogEntry item)
        {
            return new LoginLogExportRow
                       {
                           TimeStamp=item.FormattedTimeStamp,
                           Type=item.Type,
                           UserName=item.UserName,
                           Success=item.Success.ToString(),
                           Description = item.Description
                       };
        }
    }

    
}
