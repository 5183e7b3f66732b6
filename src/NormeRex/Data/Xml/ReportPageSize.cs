using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    [Serializable]
    [XmlType(Namespace = "")]
    public enum ReportPageSize
    {
        /// <summary>No page size chosen: the sheet keeps its own.</summary>
        __NONE,
        A1,
        A2,
        A3,
        A4,
        A5,
        A6,
        B4,
        B5,
        Letter,
        Legal,
        Tabloid,
        Statement,
        Executive,
    }
}
