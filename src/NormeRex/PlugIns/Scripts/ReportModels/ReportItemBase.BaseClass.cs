using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts.ReportModels
{
    /// <summary>
    /// Base class for report items.
    /// </summary>
    public abstract partial class ReportItemBase : BaseReportElementWithId
    {
    }
}
