using System.Collections.Generic;

namespace XmlToExcel.ObjectModel
{
    /// <summary>
    /// A worksheet of the output and the elements placed on it, in order.
    /// </summary>
    public class WorksheetInfo
    {
        public WorksheetInfo()
        {
            Elements = new List<ElementInfo>();
        }

        public string WorksheetName { get; set; }

        public List<ElementInfo> Elements { get; private set; }
    }
}
