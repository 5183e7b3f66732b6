using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// One named metric of the report, for example a timing in milliseconds.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Metric
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public double Value { get; set; }
    }
}
