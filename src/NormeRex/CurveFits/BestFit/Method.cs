using System;
using System.Xml.Serialization;

namespace NormeRex.CurveFits.BestFit
{
    /// <summary>
    /// One fit method of a best-fit search: a named built-in fit (FactoryName) or a user-defined equation
    /// (Expression with its coefficient estimates).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.normerex.com/bestfitsearch")]
    public class Method
    {
        [XmlElement("Estimate")]
        public MethodEstimate[] Estimate { get; set; } = new MethodEstimate[0];

        [XmlAttribute]
        public string FactoryName { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        [XmlAttribute]
        public string Expression { get; set; }

        /// <summary>Inverse equation (x in terms of y) of a user-defined Expression, if given.</summary>
        [XmlAttribute]
        public string Inverse { get; set; }

        [XmlAttribute]
        public string Weight { get; set; }
    }
}
