using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// One memory module: its description and its capacity as formatted text (e.g. "8.00GB").
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class MemoryModule
    {
        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public string Capacity { get; set; }
    }
}
