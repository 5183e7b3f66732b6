/*
 * A plate position element, serialized as a "pos" element whose text content is its string value,
 * with the inherited attributes alongside.
 */
namespace WPFPlateControl.PlateControlData.Element
{
    using System.Xml.Serialization;


    [XmlRoot("pos")]
    public class NumericDataElement : BaseDataElement
    {

        private string value;

        public NumericDataElement()
        {
        }
        
        [XmlText]
        public string Value { get => value; set => this.value = value; }

    }
}
