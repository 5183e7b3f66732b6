namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ResourceReferencesReference {
        
        public ResourceReferencesReference() {
        }

        /// <summary> The text shown for the reference (the link is shown where it is empty). </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text { get; set; }

        /// <summary> The address the reference opens. </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Link { get; set; }
    }
}
