using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    [Serializable]
    [XmlType(Namespace = "")]
    public enum Protect
    {
        /// <summary>Names as Aspose.Cells' ProtectionType, which the export parses them into.</summary>
        None,
        All,
        Contents,
        Objects,
        Scenarios,
    }
}
