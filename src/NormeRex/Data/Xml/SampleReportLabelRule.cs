namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// A sample report label rule: a <see cref="Rule"/> that applies to the listed sample types.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class SampleReportLabelRule : Rule {
        
        private string typesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
                this.RaisePropertyChanged("Types");
            }
        }
    }
}
