/*
 * Holds one filter entry whose string Id is read from and written to an XML Id attribute.
 */
using System.Xml.Serialization;

namespace MiraVia
{
    public class SampleTypeFilterElement
    {
        private string id;

        [XmlAttribute("Id")]
        public string Id
        {
            get => this.id;
            set => this.id = value;
        }

        public SampleTypeFilterElement() { }
    }
}
