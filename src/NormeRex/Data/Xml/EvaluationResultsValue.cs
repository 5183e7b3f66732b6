namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks>A transform's output property in the evaluation results (EvaluationResultsHelper writes it from
    /// the analysis outputs' TransformProperty).</remarks>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class EvaluationResultsValue {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ContainerIndex { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int MatrixIndex { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int TransformIndex { get; set; }
    }
}
