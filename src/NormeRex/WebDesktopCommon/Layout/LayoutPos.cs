using System;
using System.Xml.Serialization;

namespace NormeRex.WebDesktopCommon.Layout
{
    [XmlRootAttribute(ElementName = "LayoutPos")]
    public class LayoutPos
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to deserialise this class.
        /// </summary>
        public LayoutPos()
        {

        }

        // Id of the sample type (or x coordinate for background image locations)
        [XmlAttribute]
        public int TypeId { get; set; }

        // For samples, the group number (or y coordinate for background image locations)
        [XmlAttribute]
        public int Group { get; set; }

        // For background image locations, the image number
        // For rectangular layouts, this is the replicate number
        // For circular layouts, this is the position within a well group (starting position = 1)
        [XmlAttribute]
        public int Id { get; set; }

        public bool IsUsed
        {
            get { return (TypeId != 1); }
        }

        public LayoutPos Clone()
        {
            // Every member is an int, so the shallow copy shares no state with the original.
            return (LayoutPos)this.MemberwiseClone();
        }

        //
        // Type and group only
        //
        public bool Equals(int group, int typeId)
        {
            // Arguments come as group then typeId. Id is not compared, so all positions in one
            // group match.
            return ((TypeId == typeId) && (group == Group));
        }
    }
}
