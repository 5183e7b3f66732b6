namespace NormeRex.Data.Xml {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class CurveOverlayEvaluation {
        
        private CurveOverlayEvaluationType typeField;
        
        private string expressionField;
        
        private string descriptionField;
        
        private string nameField;
        
        private bool plotField;
        
        private bool plotFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CurveOverlayEvaluationType Type {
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
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Plot {
            get {
                return this.plotField;
            }
            set {
                this.plotField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlotSpecified {
            get {
                return this.plotFieldSpecified;
            }
            set {
                this.plotFieldSpecified = value;
            }
        }
    }
}
