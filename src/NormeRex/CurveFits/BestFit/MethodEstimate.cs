using System;
using System.Xml.Serialization;

namespace NormeRex.CurveFits.BestFit
{
    /// <summary>
    /// Starting estimate of one coefficient of a user-defined method: an expression over the data, with optional bounds.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.normerex.com/bestfitsearch")]
    public class MethodEstimate
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Expression { get; set; }

        [XmlAttribute]
        public string Min { get; set; }

        [XmlAttribute]
        public string Max { get; set; }
    }
}
