namespace NormeRex.Data.Xml {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class ValidationTable : IExpressionTable {
        
        private ValidationTableCondition[] conditionField;
        
        private string idField;
        
        [System.Xml.Serialization.XmlElementAttribute("Condition")]
        public ValidationTableCondition[] Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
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
