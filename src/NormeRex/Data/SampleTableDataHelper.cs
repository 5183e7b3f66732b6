/*
 * Finds a column's zero-based position in a sample table by walking its columns in order: the
 * optional sample, sample-number and position columns, then each header.
 */
using System;

namespace NormeRex.Data
{
    public static class SampleTableDataHelper
    {
        public static int GetColumnIndexByName(this Report.SampleTableData table, string columnName)
        {
            var sampleColumn = table.SampleColumnName;
            var postionColumn = table.PositionsColumnName;
            var numberOfSampleColumn = table.SampleNumberColumnName;
            // Only present columns advance i; with no sample column but a sample-number column, a
            // matching position column returns 1.
            var i = 0;
            if (!string.IsNullOrWhiteSpace(sampleColumn))
            {
                if (string.Equals(sampleColumn, columnName))
                    return i;
                i++;
            }

            if (table.IncludeSampleNumberColumn)
            {
                if (string.Equals(numberOfSampleColumn, columnName))
                    return i;
                i++;
            }

            if (!string.IsNullOrWhiteSpace(postionColumn))
            {
                if (string.Equals(postionColumn, columnName))
                    return i;
                i++;
            }

            foreach (var header in table.ColumnHeaders)
            {
                if (string.Equals(columnName, header.HeaderName))
                    return i;
                i++;
            }

            // Returns -1 when nothing matches; the comparisons are ordinal and case-sensitive.
            return -1;
        }
    }
}
