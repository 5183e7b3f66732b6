/*
 * Defines XML-serializable data items whose text value is written as the element's content.
 * PosDataElement adds an Id attribute and SampleTypeDataElement adds a Group attribute, and
 * PosData and SampleTypeData use these as lookup keys.
 */
using System.Xml.Serialization;

namespace MiraVia
{
    /// <summary>
    /// Base entry holding the text value of a single data item.
    /// </summary>
    public abstract class DataElement
    {
        private string value;

        protected DataElement() { }

        [XmlText]
        public string Value
        {
            get => value;
            set => this.value = value;
        }
    }

    public class PosDataElement : DataElement
    {
        #region Fields

        private int id;

        #endregion

        #region Properties

        /// <summary>
        /// PosData finds, replaces and removes items by matching this Id.
        /// </summary>
        [XmlAttribute("Id")]
        public int Id
        {
            get => this.id;
            set => this.id = value;
        }

        #endregion

        public PosDataElement() : base() { }
    }

    public class SampleTypeDataElement : DataElement
    {
        #region Fields

        private int group;

        #endregion

        #region Properties

        /// <summary>
        /// SampleTypeData keys its items by Group instead of by an Id.
        /// </summary>
        [XmlAttribute("Group")]
        public int Group
        {
            get => this.group;
            set => this.group = value;
        }

        #endregion

        public SampleTypeDataElement() : base() { }
    }
}
