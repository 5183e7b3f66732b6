using System;
using System.Xml.Serialization;

namespace NormeRex.CurveFits.BestFit
{
    /// <summary>
    /// A best-fit search file: the fit methods to try, the weightings to try them with and how to score them.
    /// Same XML as NormeRex.Data.Xml.BestFitSearch, so one converts into the other.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.normerex.com/bestfitsearch")]
    [XmlRoot(Namespace = "http://www.normerex.com/bestfitsearch", IsNullable = false)]
    public class BestFitSearch
    {
        [XmlElement("Method")]
        public Method[] Method { get; set; }

        /// <summary>Comma-separated weightings; each one runs every method once.</summary>
        [XmlAttribute]
        public string WeightCSV { get; set; }

        /// <summary>A goodness measure name or an expression over goodness measures.</summary>
        [XmlAttribute]
        public string ScoreMethod { get; set; }

        [XmlAttribute]
        public string ScoreMethodName { get; set; }
    }
}
