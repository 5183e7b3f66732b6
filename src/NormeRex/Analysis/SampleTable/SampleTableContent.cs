/*
 * Holds the finished headers and rows of a sample table as the content builder returns them. The
 * constructor keeps the given lists by reference without checking them for null, and both are
 * exposed read-only.
 */
using System.Collections.Generic;

using NormeRex.Data.Report;

namespace NormeRex.Analysis.SampleTable
{
    public class SampleTableContent
    {
        private readonly IReadOnlyList<SampleTableData.Header> headers;
        private readonly IReadOnlyList<SampleTableData.Row> rows;

        public SampleTableContent(IReadOnlyList<SampleTableData.Header> headers,
            IReadOnlyList<SampleTableData.Row> rows)
        {
            this.headers = headers;
            this.rows = rows;
        }

        public IReadOnlyList<SampleTableData.Header> Headers
        {
            get
            {
                return this.headers;
            }
        }

        public IReadOnlyList<SampleTableData.Row> Rows
        {
            get
            {
                return this.rows;
            }
        }
    }
}
