namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks>An expression left for later calculation (a report placeholder of an evaluation or validation table):
    /// EvaluationResultsHelper writes it from the analysis outputs' UncalculatedExpression, ReportPlaceholdersReplacer
    /// and ValidationTableProcessor read it.</remarks>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class EvaluationResultsExpression {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ZExpressionIndex { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public EvaluationResultsExpressionExpressionType ExpressionType { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Placeholder { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int UContainerIndex { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableId { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int UMatrixIndex { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UMatrixIndexSpecified { get; set; }
    }
}
