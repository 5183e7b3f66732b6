using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// Total and available space of the system drive, as formatted text.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class SystemDriveSpace
    {
        [XmlAttribute]
        public string Total { get; set; }

        [XmlAttribute]
        public string Available { get; set; }
    }
}
