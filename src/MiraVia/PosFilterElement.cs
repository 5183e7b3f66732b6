using System.Xml.Serialization;

namespace MiraVia
{
    public class PosFilterElement
    {
        private int id;
        private int layoutNumber;

        /// <summary>
        /// Written as the Id attribute of the filter entry.
        /// </summary>
        [XmlAttribute("Id")]
        public int Id
        {
            get => this.id;
            set => this.id = value;
        }

        /// <summary>
        /// Takes care of which layout this entry applies for if in global mode.
        /// </summary>
        [XmlAttribute("Layout")]
        public int LayoutNumber
        {
            // Written as the Layout attribute; left at 0 when the attribute is missing.
            get => this.layoutNumber;
            set => this.layoutNumber = value;
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public PosFilterElement()
        {

        }
    }
}
