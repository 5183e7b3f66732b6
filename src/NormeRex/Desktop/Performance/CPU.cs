using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// A processor of the report's machine section; the clock speed is in MHz.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class CPU
    {
        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public short ClockSpeed { get; set; }

        [XmlIgnore]
        public bool ClockSpeedSpecified { get; set; }
    }
}
