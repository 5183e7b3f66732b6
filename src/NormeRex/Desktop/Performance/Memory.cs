using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// The physical memory modules of the report's machine section.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Memory
    {
        [XmlElement("Module")]
        public MemoryModule[] Module { get; set; }
    }
}
