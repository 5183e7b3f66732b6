/*
 * Describes overlay kinds as XML-serializable objects. The base class carries Name, Units,
 * DataType and Type, which are written as attributes on the overlay's element. The two subclasses
 * add a Filter child element and a Data child element, each typed to their own kind of overlay.
 * Every class has a public parameterless constructor, which XmlSerializer needs to rebuild the
 * objects when reading.
 */
using System;
using System.Xml.Serialization;

namespace MiraVia
{
    ///<summary>
    /// Represents an overlay type. This is used
    /// to generate overlay objects. You can determine an overlay
    /// based on its type. 
    ///</summary>
    public class Overlay
    {
        string strName;
        string strUnits;
        OverlayDataType dataType;
        OverlayType overlayType;


        // Constructors
        public Overlay() { }

        // Properties
        [XmlAttribute("Name")]
        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }

        [XmlAttribute("Units")]
        public string Units
        {
            get { return strUnits; }
            set { strUnits = value; }
        }

        [XmlAttribute("DataType")]
        public OverlayDataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        [XmlAttribute("Type")]
        public OverlayType Type
        {
            get { return overlayType; }
            set { overlayType = value; }
        }
    }

    public class PosOvelay : Overlay
    {
        /// <summary>
        /// Both objects are created when the overlay is constructed, so FilterObject and DataObject
        /// are non-null until a caller assigns null to them.
        /// </summary>
        PosFilter filter = new PosFilter();
        PosData posData = new PosData();

        public PosOvelay()
        {
        }

        [XmlElement("Filter")]
        public PosFilter FilterObject
        {
            get { return filter; }
            set { filter = value; }
        }

        [XmlElement("Data")]
        public PosData DataObject
        {
            get { return posData; }
            set { posData = value; }
        }
    }

    public class SampleTypeOvelay : Overlay
    {
        /// <summary>
        /// Same pattern as PosOvelay, using the sample type filter and data classes under the same
        /// Filter and Data element names.
        /// </summary>
        SampleTypeFilter filter = new SampleTypeFilter();
        SampleTypeData posData = new SampleTypeData();

        public SampleTypeOvelay()
        {
        }

        [XmlElement("Filter")]
        public SampleTypeFilter FilterObject
        {
            get { return filter; }
            set { filter = value; }
        }

        [XmlElement("Data")]
        public SampleTypeData DataObject
        {
            get { return posData; }
            set { posData = value; }
        }
    }
}
