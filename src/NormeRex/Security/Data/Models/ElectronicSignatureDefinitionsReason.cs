namespace NormeRex.Security.Data.Models
{
    using System.Linq;
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlType(AnonymousType = true)]
    public class ElectronicSignatureDefinitionsReason
    {
        [XmlElement("Action")]
        public ElectronicSignatureDefinitionsReasonAction[] Action { get; set; }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        /// <summary> The result a signature for this reason records (its description falls back to the reason's id). </summary>
        [XmlAttribute]
        public string Result { get; set; }

        /// <summary> Whether signing for this reason performs the given action. </summary>
        public bool HasAction(ActionType actionType)
        {
            return Action?.Any(action => action.Type == actionType) ?? false;
        }
    }
}
