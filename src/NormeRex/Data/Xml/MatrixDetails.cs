namespace NormeRex.Data.Xml {
    
    
    /// <remarks>
    /// A measurement matrix as the protocol wizard edits it (MeasurementsBuilder, MatrixDetailsEditorViewModel):
    /// the matrix with the name of the detection technology it was measured with.
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MatrixDetails : Matrix {
        
        private string detectionTechnologyNameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DetectionTechnologyName {
            get {
                return this.detectionTechnologyNameField;
            }
            set {
                this.detectionTechnologyNameField = value;
            }
        }
    }
}
