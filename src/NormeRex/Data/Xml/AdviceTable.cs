namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class AdviceTable : IExpressionTable {
        
        private AdviceTableCondition[] conditionField;
        
        private string idField;
        
        private bool suppressSyntaxErrorsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Condition")]
        public AdviceTableCondition[] Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SuppressSyntaxErrors {
            get {
                return this.suppressSyntaxErrorsField;
            }
            set {
                this.suppressSyntaxErrorsField = value;
            }
        }
        
        /// <summary>
        /// The table's items (its Condition array; none when the array is absent), as the editor lists them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.Generic.IReadOnlyList<IExpressionTableItem> Expressions {
            get {
                return (System.Collections.Generic.IReadOnlyList<IExpressionTableItem>)this.conditionField ?? new IExpressionTableItem[0];
            }
        }
    }
}
