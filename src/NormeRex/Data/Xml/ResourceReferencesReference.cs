namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ResourceReferencesReference : System.ComponentModel.INotifyPropertyChanged {
        
        public ResourceReferencesReference() {
        }

        /// <summary> The text shown for the reference (the link is shown where it is empty). </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text { get { return textField; } set { textField = value; RaisePropertyChanged("Text"); } }

        /// <summary> The address the reference opens. </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Link { get { return linkField; } set { linkField = value; RaisePropertyChanged("Link"); } }

        private string textField;

        private string linkField;

        /// <summary> Raised when Text or Link is set (the reference editors' lists follow it). </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
