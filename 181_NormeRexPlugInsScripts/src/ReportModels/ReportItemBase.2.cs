using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts.ReportModels
{
    /// <summary>
    /// Base class for report items.
    /// </summary>
    [Serializable]
    public abstract class ReportItemBase : BaseReportElementWithId
    {
        /// <summary>
        /// Convert the <see cref="ReportItemBase"></see> to a <see cref="BaseReportElementWithId"></see>.
        /// </summary>
        /// <returns>The converted <see cref="BaseReportElementWithId"></see>.</returns>
        public abstract BaseReportElementWithId ToReportXmlElement();
    }
}
