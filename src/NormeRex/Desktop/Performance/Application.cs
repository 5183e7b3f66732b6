using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// The application section of the performance report: name, version and launch arguments.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Application
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlElement("Argument")]
        public ApplicationArgument[] Argument { get; set; }
    }
}
