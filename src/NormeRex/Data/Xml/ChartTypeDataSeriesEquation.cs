using System;
namespace NormeRex.Data.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ChartTypeDataSeriesEquation : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string typeField;
        
        private double mField;
        
        private bool mFieldSpecified;
        
        private double cField;
        
        private double aField;
        
        private bool aFieldSpecified;
        
        private double bField;
        
        private bool bFieldSpecified;
        
        private double dField;
        
        private bool dFieldSpecified;
        
        public ChartTypeDataSeriesEquation() {}
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("m")]
        public double Slope {
            get {
                return this.mField;
            }
            set {
                this.mField = value;
                this.RaisePropertyChanged("Slope");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeSpecified {
            get {
                return this.mFieldSpecified;
            }
            set {
                this.mFieldSpecified = value;
                this.RaisePropertyChanged("SlopeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("c")]
        public double Intercept {
            get {
                return this.cField;
            }
            set {
                this.cField = value;
                this.RaisePropertyChanged("Intercept");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("a")]
        public double CoefficientA {
            get {
                return this.aField;
            }
            set {
                this.aField = value;
                this.RaisePropertyChanged("CoefficientA");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoefficientASpecified {
            get {
                return this.aFieldSpecified;
            }
            set {
                this.aFieldSpecified = value;
                this.RaisePropertyChanged("CoefficientASpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("b")]
        public double CoefficientB {
            get {
                return this.bField;
            }
            set {
                this.bField = value;
                this.RaisePropertyChanged("CoefficientB");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoefficientBSpecified {
            get {
                return this.bFieldSpecified;
            }
            set {
                this.bFieldSpecified = value;
                this.RaisePropertyChanged("CoefficientBSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("d")]
        public double CoefficientD {
            get {
                return this.dField;
            }
            set {
                this.dField = value;
                this.RaisePropertyChanged("CoefficientD");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoefficientDSpecified {
            get {
                return this.dFieldSpecified;
            }
            set {
                this.dFieldSpecified = value;
                this.RaisePropertyChanged("CoefficientDSpecified");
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
