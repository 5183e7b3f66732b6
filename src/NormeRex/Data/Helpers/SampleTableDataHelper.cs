/*
 * A case-insensitive extension that returns the zero-based position of a named column in a sample
 * table. It walks the columns in a fixed order: the optional sample column, the optional
 * sample-number column, the optional positions column, then each header. It returns -1 when no
 * column matches.
 */
using System;

using NormeRex.Data.Report;

namespace NormeRex.Data.Helpers
{
    public static class SampleTableDataHelper
    {
        public static int GetColumnIndexByName(this SampleTableData table, string columnName)
        {
            string sampleColumnName = table.SampleColumnName;
            string positionsColumnName = table.PositionsColumnName;
            string sampleNumberColumnName = table.SampleNumberColumnName;
            // i counts only columns that are present. Example: with a blank sample name, the
            // sample-number column included and a positions name set, sample number is 0,
            // positions is 1 and the first header is 2.
            int i = 0;
            if (!String.IsNullOrWhiteSpace(sampleColumnName))
            {
                if (String.Equals(sampleColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
                ++i;
            }

            // Unlike the other optional columns, this one is included by a flag rather than by a
            // non-blank name.
            if (table.IncludeSampleNumberColumn)
            {
                if (String.Equals(sampleNumberColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
                ++i;
            }

            if (!String.IsNullOrWhiteSpace(positionsColumnName))
            {
                if (String.Equals(positionsColumnName, columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
                ++i;
            }
            
            foreach( SampleTableData.Header header in table.ColumnHeaders )
            {
                if (String.Equals(columnName, header.HeaderName, StringComparison.OrdinalIgnoreCase))
                    return i;
                ++i;
            }
            return -1;
        }
    }
}
