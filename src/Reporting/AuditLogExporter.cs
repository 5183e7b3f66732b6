/*
 * Maps login log view models to table rows for the ReportTableBuilder base. GetRows yields five
 * named columns, and GetCellValues yields one string per entry for each of those columns, in the
 * same order.
 */
namespace Reporting
{
    using System;
    using System.Collections.Generic;

    using NormeRex.Security.Logs;

    internal class AuditLogExporter : ReportTableBuilder<LoginLogViewModel>
    {
        protected override IEnumerable<ColumnDefinition> GetRows()
        {
            yield return new ColumnDefinition("Date/Time", 17.0d);
            yield return new ColumnDefinition("Username", 10.0d);
            yield return new ColumnDefinition("Type", 15.0d);
            yield return new ColumnDefinition("Success", 10.0d);
            yield return new ColumnDefinition("Description", 24.0d);
        }

        /// <summary>
        /// Values pair with the columns above by position, so adding, removing or reordering a
        /// column in GetRows needs the same change here.
        /// </summary>
        protected override IEnumerable<String> GetCellValues(LoginLogViewModel entry)
        {
            yield return entry.FormattedTimeStamp;
            yield return entry.UserName;
            yield return entry.Type;
            yield return entry.Success.ToString();
            yield return entry.Description;
            yield break;
        }
    }
}
