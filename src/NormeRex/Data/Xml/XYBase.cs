namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public class XYBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// The time unit the transform's X axis is shown in.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public XAxisTimeViewType XAxisTimeViewType { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisTimeViewTypeSpecified { get; set; }

        /// <summary>
        /// What the transform's X axis holds: the points' X values (by default), their Y values or their numbers.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(XYReductionAxisDataType.XAxis)]
        public XYReductionAxisDataType XAxisData { get; set; } = XYReductionAxisDataType.XAxis;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool XAxisDataSpecified { get; set; }

        /// <summary>
        /// What the transform's Y axis holds: the points' Y values (by default), their X values or their numbers.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(XYReductionAxisDataType.YAxis)]
        public XYReductionAxisDataType YAxisData { get; set; } = XYReductionAxisDataType.YAxis;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool YAxisDataSpecified { get; set; }
    }
}
