using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// One named argument of the application section.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ApplicationArgument
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
