namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class EvaluationTable : IExpressionTable {
        
        private EvaluationTableEvaluation[] evaluationField;
        
        private Rule[] reportLabelsField;
        
        private string idField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Evaluation")]
        public EvaluationTableEvaluation[] Evaluation {
            get {
                return this.evaluationField;
            }
            set {
                this.evaluationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
        public Rule[] ReportLabels {
            get {
                return this.reportLabelsField;
            }
            set {
                this.reportLabelsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <summary>
        /// The table's items (its Evaluation array; none when the array is absent), as the editor lists them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.Generic.IReadOnlyList<IExpressionTableItem> Expressions {
            get {
                return (System.Collections.Generic.IReadOnlyList<IExpressionTableItem>)this.evaluationField ?? new IExpressionTableItem[0];
            }
        }
    }
}
