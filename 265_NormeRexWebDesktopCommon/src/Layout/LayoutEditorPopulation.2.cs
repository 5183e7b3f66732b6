using System.Collections.Generic;
using System.Xml.Serialization;

namespace NormeRex.WebDesktopCommon.Layout
{
    /// <summary>
    /// These XML names match the element read on the Manta path, so the Manta microplate element
    /// deserializes straight into this type.
    /// </summary>
    [XmlRoot("microplate")]
    public class LayoutEditorPopulation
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

        /// <summary>
        /// Fields below are never read from or written to XML; on the Manta path they keep their
        /// defaults apart from CurveSelection.
        /// </summary>
        [XmlIgnore] 
        public bool IsMultiple;
        [XmlIgnore] 
        public string ContainerName;
        [XmlIgnore]
        public bool SelectCalibratorsAverageOption;
        [XmlIgnore]
        public string CalibratorGroups;
        [XmlIgnore]
        public bool GroupCalibratorTypes;
        [XmlIgnore]
        public string CurveSelection;
        [XmlIgnore]
        public string SelectCurveByGroupTypes;
    }
}
