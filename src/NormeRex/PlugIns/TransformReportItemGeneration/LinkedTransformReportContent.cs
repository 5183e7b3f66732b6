/*
 * Links one piece of report content to the transform content report settings it goes with. Both
 * values are required and never change after construction.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.TransformReportItemGeneration
{
    public class LinkedTransformReportContent
    {
        private readonly IReportContent _reportContent;
        private readonly TransformContentReportContent _reportSettings;

        public LinkedTransformReportContent(IReportContent reportContent, TransformContentReportContent reportSettings)
        {
            // A null for either argument throws ArgumentNullException naming that parameter, so
            // neither getter ever returns null.
            _reportContent = reportContent ?? throw new ArgumentNullException(nameof(reportContent));
            _reportSettings = reportSettings ?? throw new ArgumentNullException(nameof(reportSettings));
        }

        public IReportContent ReportContent
        {
            get { return _reportContent; }
        }

        public TransformContentReportContent ReportSettings
        {
            get { return _reportSettings; }
        }
    }
}
