namespace NormeRex.Data.Xml {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class MatrixTransformAnalysisTableCondition {
        
        private string matrixIdField;
        
        private MatrixTransformAnalysisTableConditionType typeField;
        
        private string expressionField;
        
        private string descriptionField;
        
        private string typesField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MatrixId {
            get {
                return this.matrixIdField;
            }
            set {
                this.matrixIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTableConditionType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
            }
        }
    }
}
