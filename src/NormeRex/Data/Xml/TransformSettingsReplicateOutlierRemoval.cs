namespace NormeRex.Data.Xml {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class TransformSettingsReplicateOutlierRemoval : NormeRex.Data.MatrixTransform.IReplicateOutlierRemovalTransformSettings {
        
        public TransformSettingsReplicateOutlierRemoval() {
        }
        
        private string pCVThresholdField;
        
        private int outliersToRemoveField;
        
        private bool outliersToRemoveFieldSpecified;
        
        /// <remarks>The %CV of a replicate group above which outliers are removed (empty: 15).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PCVThreshold {
            get {
                return this.pCVThresholdField;
            }
            set {
                this.pCVThresholdField = value;
            }
        }
        
        /// <remarks>The most outliers removed from a replicate group (not given: 1).</remarks>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OutliersToRemove {
            get {
                return this.outliersToRemoveField;
            }
            set {
                this.outliersToRemoveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OutliersToRemoveSpecified {
            get {
                return this.outliersToRemoveFieldSpecified;
            }
            set {
                this.outliersToRemoveFieldSpecified = value;
            }
        }
    }
}
