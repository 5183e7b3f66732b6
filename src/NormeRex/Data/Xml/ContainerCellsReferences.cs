namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ContainerCellsReferences {
        
        private MatrixReferencesBase[] matricesField;
        
        private string idReferenceField;
        
        public ContainerCellsReferences() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Matrices")]
        public MatrixReferencesBase[] Matrices {
            get {
                return this.matricesField;
            }
            set {
                this.matricesField = value;
            }
        }
        
        /// <summary>
        /// The cells the container's (plate's) id is read from.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IdReference {
            get {
                return this.idReferenceField;
            }
            set {
                this.idReferenceField = value;
            }
        }
    }
}
