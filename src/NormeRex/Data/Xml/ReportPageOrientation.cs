using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    [Serializable]
    [XmlType(Namespace = "")]
    public enum ReportPageOrientation
    {
        /// <summary>No orientation chosen: the sheet keeps its own.</summary>
        __NONE,
        Portrait,
        Landscape,
    }
}
