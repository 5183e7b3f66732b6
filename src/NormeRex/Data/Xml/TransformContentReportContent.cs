namespace NormeRex.Data.Xml
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis", AnonymousType=true)]
    public class TransformContentReportContent : object, System.ComponentModel.INotifyPropertyChanged {
        
        private MatrixTransformAnalysisReportTransformContentContentSetting[] settingField;
        
        private string itemIdField;
        
        private bool includeField;
        
        private string sheetNameField;
        
        public TransformContentReportContent() {
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Setting")]
        public MatrixTransformAnalysisReportTransformContentContentSetting[] Setting {
            get {
                return this.settingField;
            }
            set {
                this.settingField = value;
                this.RaisePropertyChanged("Setting");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ItemId {
            get {
                return this.itemIdField;
            }
            set {
                this.itemIdField = value;
                this.RaisePropertyChanged("ItemId");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Include {
            get {
                return this.includeField;
            }
            set {
                this.includeField = value;
                this.RaisePropertyChanged("Include");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetName {
            get {
                return this.sheetNameField;
            }
            set {
                this.sheetNameField = value;
                this.RaisePropertyChanged("SheetName");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
