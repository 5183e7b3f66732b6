namespace NormeRex.Data.Xml {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableCellBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EvaluableTableCell))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TableCell))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/ReportSchema")]
    public abstract class RowContentBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        protected RowContentBase() {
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
