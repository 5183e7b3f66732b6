/*
 * Maps a microplate XML element onto this part of the class for XmlSerializer. Size and the two
 * flags are attributes, and default is a child element. Each sampleType element sits directly
 * under the root, while rule items sit inside a wrapper element named after the Rules field.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NormeRex.WebDesktopCommon.Layout
{
    [XmlRoot("microplate")]
    public partial class LayoutEditorPopulation
    {
        [XmlAttribute("height")]
        public int Height;
        [XmlAttribute("width")]
        public int Width;
        [XmlAttribute("rackMode")]
        public bool RackMode;
        [XmlAttribute("eraseOnly")]
        public bool EraseOnly;
        [XmlElement("default")]
        public string Default;
        [XmlElement("sampleType")] 
        public List<SampleType> SampleTypes;

        [XmlArrayItem("rule")]
        public List<Rule> Rules;
    }
}
