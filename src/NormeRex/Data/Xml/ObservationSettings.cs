namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ObservationSettings : object, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>The observation's name (chart and table titles, the QC.&lt;name&gt; vector).</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }
        
        /// <summary>The observation expression, or an XPath into the results report when <see cref="IsExpressionXPath"/>.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Expression { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsExpressionXPath { get; set; }
        
        /// <summary>The matrix the expression is evaluated on: its 1-based number, or a name.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Matrix { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public EntryPerEnumeration EntryPer { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ObservationOutput Output { get; set; }
        
        /// <summary>The ±SD range the observations are held to.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double SDLimits { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SDLimitsSpecified { get; set; }
        
        /// <summary>An expression giving the target mean of a control chart.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Target { get; set; }
        
        /// <summary>An expression giving the SD of a control chart.</summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SpecifiedSD { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ChartTitle { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SheetName { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowChartOnly { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ObservationsInclusion PreviousObservationsInclusionForQualification { get; set; }
        
        public ObservationSettingsNumericalFormatting NumericalFormatting { get; set; }
        
        public ChartCustomization ChartCustomization { get; set; }
        
        /// <summary>Rules the observations must pass (an expression over obs, obscurrent and x that is non-zero).</summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Rule", IsNullable=false)]
        public ObservationSettingsRule[] Rules { get; set; }
        
        /// <summary>Expressions evaluated over the observations and shown in the report.</summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Evaluation", IsNullable=false)]
        public ObservationSettingsEvaluation[] Evaluations { get; set; }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
