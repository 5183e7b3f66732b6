/*
 * Maps audit trail view models to table rows. GetRows yields four named columns ending with Data,
 * and GetCellValues yields the four matching strings per entry in the same order.
 */
namespace Reporting
{
    using System;
    using System.Collections.Generic;

    using NormeRex.Security.Logs;

    internal class SimpleLogExporter : ReportTableBuilder<AuditTrailViewModel>
    {
        protected override IEnumerable<ColumnDefinition> GetRows()
        {
            yield return new ColumnDefinition("Date/Time", 17.0d);
            yield return new ColumnDefinition("Username", 10.0d);
            yield return new ColumnDefinition("Type", 15.0d);
            yield return new ColumnDefinition("Data", 34.0d);
        }

        /// <summary>
        /// Keep this order in step with GetRows, since each value pairs with a column by position.
        /// </summary>
        protected override IEnumerable<String> GetCellValues(AuditTrailViewModel entry)
        {
            yield return entry.FormattedTimeStamp;
            yield return entry.UserName;
            yield return entry.Type;
            yield return entry.Data;
            yield break;
        }
    }
}
