using System.Xml.Serialization;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// Id, Name and Colour are stored as XML attributes of a sampleType element.
    /// </summary>
    [XmlRootAttribute(ElementName = "sampleType")]
    public class SampleType
    {
        [XmlAttribute(AttributeName = "Id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "Colour")]
        public string Colour { get; set; }
    }
}
