namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// Settings of the Pristima export method: which matrix of the analysis its results file reports.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Pristima {
        
        public Pristima() {
        }
        
        /// <summary>
        /// Zero-based index of the results matrix among the analysis' matrices (one after the raw matrices).
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ResultsMatrix { get; set; }
    }
}
