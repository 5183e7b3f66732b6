/*
 * Abstract base for script report items, holding an id and a sheet name. Each subclass converts
 * itself into a report XML element.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts.ReportModels
{
    [Serializable]
    public abstract partial class ReportItemBase
    {
        public string Id { get; set; }
        public string SheetName { get; set; }

        public abstract BaseReportElementWithId ToReportXmlElement();
    }
}
