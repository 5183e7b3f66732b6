namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class QualificationRule : Rule {
        
        public QualificationRule() {
        }

        // The rule's members (condition, label, colours, row highlight, symbol), which the sample table columns editor
        // and the qualification column's rules (RuleEvaluatorBase<TRule> where TRule : Rule) read, are Rule's.
    }
}
