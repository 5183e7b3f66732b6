namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;

    /// <summary>
    /// The saved form of an analysis chart: the chart a transform draws for the analysis window and
    /// the report.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class AnalysisControl {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ChartType Chart { get; set; }
    }
}
