using System.Xml.Serialization;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// Id, Name and Colour are stored as XML attributes of a SampleType element.
    /// </summary>
    [XmlRootAttribute(ElementName = "SampleType")]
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
