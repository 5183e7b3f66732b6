/*
 * Holds a transform's report content as a list fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.PlugIns
{
    public class TransformOutput
    {
        private readonly IReadOnlyList<IReportContent> _reportContent;

        public TransformOutput(IEnumerable<IReportContent> reportContent)
        {
            // ToList runs the sequence once and stores the result; a null sequence throws
            // ArgumentNullException.
            _reportContent = reportContent?.ToList() ?? throw new ArgumentNullException(nameof(reportContent));
        }

        public IReadOnlyList<IReportContent> ReportContent => _reportContent;
    }
}
