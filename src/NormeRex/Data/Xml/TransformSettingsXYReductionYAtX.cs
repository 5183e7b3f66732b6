namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettingsXYReductionYAtX : XYRangedBase, NormeRex.Data.MatrixTransform.IXYReductionAtBasedTransformSettings {
        
        public TransformSettingsXYReductionYAtX() {
        }

        /// <remarks>The cursor (an expression) the reduction reads at.</remarks>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string Cursor { get; set; }

        /// <remarks>Whether the cursor is an absolute X or relative to the first point.</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MatrixTransformAnalysisTransformsTransformSettingsXYReductionYAtXCursorType CursorType { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CursorTypeSpecified { get; set; }
    }
}
