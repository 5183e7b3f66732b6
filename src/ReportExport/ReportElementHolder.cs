/*
 * Keeps a list of report elements, in the order added, together with inherited watermark settings.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace ReportExport
{
    class ReportElementHolder : WatermarkSettingsBase
    {
        private readonly List<BaseReportElement> elements = new List<BaseReportElement>();

        internal List<BaseReportElement> Elements
        {
            get { return elements; }
        }
    }
}
